using RenveLor.Core.ViewModels;
using ScanCanvas;
using ScanCanvas.Structures;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// A view that hands every key press and release inside it to its view model, when that is an
    /// IKeyCapturableViewModel, before the focused control sees it.
    /// </summary>
    public class KeyCapturableView : UserControl
    {
        public KeyCapturableView()
        {
            PreviewKeyDown += (sender, e) => (DataContext as IKeyCapturableViewModel)?.ViewPreviewKeyDownHandler(sender, ToSCKeyEventArgs(e));
            PreviewKeyUp += (sender, e) => (DataContext as IKeyCapturableViewModel)?.ViewPreviewKeyUpHandler(sender, ToSCKeyEventArgs(e));
        }

        /// <summary>
        /// With Alt held WPF reports the key as Key.System and the real key in SystemKey.
        /// </summary>
        private static SCKeyEventArgs ToSCKeyEventArgs(KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = Keyboard.Modifiers;
            return new SCKeyEventArgs(KeyCodeConverter.ToSCKey(key), e.IsDown, e.IsUp,
                (modifiers & ModifierKeys.Shift) != 0, (modifiers & ModifierKeys.Control) != 0, (modifiers & ModifierKeys.Alt) != 0, e.IsRepeat);
        }
    }
}
