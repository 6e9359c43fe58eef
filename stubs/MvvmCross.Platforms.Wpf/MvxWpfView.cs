// Stand-in for the MvvmCross WPF view base class (not served here), written from its callers in
// RenveLor.Wpf (code-behind and the XAML files that name this assembly).
using System.Windows.Controls;

namespace MvvmCross.Platforms.Wpf.Views
{
    /// <summary>
    /// A user control that shows a view model; its DataContext is the view model.
    /// </summary>
    public class MvxWpfView : UserControl
    {
    }
}
