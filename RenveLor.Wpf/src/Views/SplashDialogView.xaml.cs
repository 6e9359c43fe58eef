/*
 * A single splash window, created on first access to Instance. SetStatusLabel can be called from
 * any thread. On the UI thread it also runs pending dispatcher work so the new text appears before
 * the caller continues.
 */
using System.Windows;
using System.Windows.Threading;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for SplashDialogView.xaml
/// </summary>
public partial class SplashDialogView : Window
{
    private static SplashDialogView? instance;

    public static SplashDialogView Instance => instance ??= new SplashDialogView();

    private SplashDialogView()
    {
        InitializeComponent();
    }

    public void SetStatusLabel(string value)
    {
        var dispatcher = Application.Current.Dispatcher;

        // From another thread, the update is marshalled synchronously onto the UI thread instead.
        if (dispatcher.CheckAccess())
        {
            this.LabelStatus.Content = value;

            // ラベル更新するため
            DoEvents();
        }
        else
        {
            dispatcher.Invoke(() => this.LabelStatus.Content = value);
        }
    }

    private void DoEvents()
    {
        // This pushes a nested frame that processes queued work until the Background-priority
        // ExitFrames call runs. Higher-priority work, such as layout and rendering of the new
        // label text, is therefore done first.
        DispatcherFrame frame = new();
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
        Dispatcher.PushFrame(frame);
    }

    private object ExitFrames(object empty)
    {
        var f = (DispatcherFrame)empty;

        // Clearing Continue ends the nested frame, and PushFrame in DoEvents then returns.
        f.Continue = false;

        return null;
    }
}
