/*
 * Passes every key press and release that this window receives on to its owner window by raising
 * the same event arguments there. If no owner is set, keys are not forwarded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for ObjectFloatView.xaml
/// </summary>
public partial class ObjectFloatView : Window
{
    public ObjectFloatView()
    {
        InitializeComponent();
        this.KeyDown += Window_KeyDown;
        this.KeyUp += Window_KeyUp;
    }

    #region イベントハンドラ
    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        Owner?.RaiseEvent(e);
    }

    private void Window_KeyUp(object sender, KeyEventArgs e)
    {
        Owner?.RaiseEvent(e);
    }
    #endregion
}
