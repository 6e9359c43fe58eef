using MvvmCross.Platforms.Wpf.Views;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for RhinestoneView.xaml
/// </summary>
public partial class RhinestoneView : MvxWpfView
{
    public RhinestoneView()
    {
        InitializeComponent();
    }
}
