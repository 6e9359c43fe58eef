using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for OffsetDialogView.xaml
/// </summary>
public partial class OffsetDialogView : BaseDialogWindow
{
    public OffsetDialogView()
    {
        InitializeComponent();
    }
}
