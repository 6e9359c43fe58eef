/*
 * Shows one modal window at a time and keeps the last one in a protected field, so Dismiss can
 * close it later from any thread through its dispatcher.
 */
using System.Linq;
using System.Windows;
using MvvmCross.ViewModels;
using RenveLor.Core.Services;
using RenveLor.Core.Models;


namespace RenveLor.Wpf.Services {
    public class WindowServiceBase : IWindowService {
        protected Window window;

        public void Dismiss() {
            // Does nothing before any window has been shown; Invoke marshals the Close call onto
            // the window's UI thread.
            window?.Dispatcher.Invoke(() => window.Close());
        }

        protected void ShowWindow(Window window, MvxViewModel viewModel, bool isTrackView = true) {
            this.window = window;
            window.Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            // Falls back to the main window when nothing is active; the cast leaves the owner null
            // if that window is not a MainWindow.
            if (window.Owner == null) {
                window.Owner = System.Windows.Application.Current?.MainWindow as MainWindow;
            }

            window.ShowInTaskbar = false;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.NoResize;
            window.DataContext = viewModel;
            window.SourceInitialized += (obj, args) => {
                TORMENEX.Utils.WindowUtil.HideIcon(obj as Window);
            };

            if (isTrackView) {
                CDI.Resolve<IGoogleAnalyticsService>().TrackView(window.GetType().ToString());
            }
            // Blocks until the window closes.
            window.ShowDialog();
        }
    }
}
