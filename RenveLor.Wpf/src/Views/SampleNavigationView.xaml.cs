using MvvmCross.Platforms.Wpf.Views;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for SampleNavigationView.xaml
/// </summary>
public partial class SampleNavigationView : MvxWpfView
{
    public SampleNavigationView()
    {
        InitializeComponent();
    }
}
