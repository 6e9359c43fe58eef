using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for RhinestoneCountDialogView.xaml
/// </summary>
public partial class RhinestoneCountDialogView : BaseDialogWindow
{
    public RhinestoneCountDialogView()
    {
        InitializeComponent();
    }
}
