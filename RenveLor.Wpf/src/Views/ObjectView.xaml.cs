/*
 * Each time the selection changes, finds the ScrollViewer inside ListBoxShapes and scrolls it back
 * to the top. Nothing happens if no ScrollViewer is found.
 */
using MvvmCross.Platforms.Wpf.Views;
using System.Windows.Controls;
using TORMENEX.Utils;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for ObjectView.xaml
/// </summary>
public partial class ObjectView : MvxWpfView
{
    public ObjectView()
    {
        InitializeComponent();
    }

    private void ListBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        TreeHelper.FindChild<ScrollViewer>(this.ListBoxShapes)?.ScrollToTop();
    }
}
