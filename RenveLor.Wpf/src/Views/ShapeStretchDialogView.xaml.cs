using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for ShapeStretchDialogView.xaml
/// </summary>
public partial class ShapeStretchDialogView : BaseDialogWindow
{
    public ShapeStretchDialogView()
    {
        InitializeComponent();
    }
}
