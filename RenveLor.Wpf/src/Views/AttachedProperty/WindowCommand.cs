/*
 * Lets XAML bind a command to a window's ContentRendered or Closing event: setting the attached
 * value hooks a shared static handler, which reads the window's current command when the event
 * fires and runs it with a null parameter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace RenveLor.Wpf.Views.AttachedProperty
{
    /// <summary>
    /// Runs a view model command when a window has rendered its content or is closing.
    /// </summary>
    public static class WindowCommand
    {
        /// <summary>
        /// Unhooking first keeps one subscription per window however often the value is set; a null
        /// value leaves the handler hooked but idle.
        /// </summary>
        public static readonly DependencyProperty ContentRenderedProperty =
            DependencyProperty.RegisterAttached("ContentRendered", typeof(ICommand), typeof(WindowCommand), new PropertyMetadata(null, (d, e) =>
            {
                ((Window)d).ContentRendered -= OnContentRendered;
                ((Window)d).ContentRendered += OnContentRendered;
            }));

        public static readonly DependencyProperty ClosingProperty =
            DependencyProperty.RegisterAttached("Closing", typeof(ICommand), typeof(WindowCommand), new PropertyMetadata(null, (d, e) =>
            {
                ((Window)d).Closing -= OnClosing;
                ((Window)d).Closing += OnClosing;
            }));

        public static ICommand GetContentRendered(DependencyObject obj) => (ICommand)obj.GetValue(ContentRenderedProperty);

        public static void SetContentRendered(DependencyObject obj, ICommand value) => obj.SetValue(ContentRenderedProperty, value);

        public static ICommand GetClosing(DependencyObject obj) => (ICommand)obj.GetValue(ClosingProperty);

        public static void SetClosing(DependencyObject obj, ICommand value) => obj.SetValue(ClosingProperty, value);

        private static void OnContentRendered(object sender, EventArgs e) => GetContentRendered((Window)sender)?.Execute(null);

        /// <summary>
        /// The command cannot cancel the close, as the CancelEventArgs is not passed on.
        /// </summary>
        private static void OnClosing(object sender, CancelEventArgs e) => GetClosing((Window)sender)?.Execute(null);
    }
}
