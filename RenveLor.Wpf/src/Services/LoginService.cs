/*
 * Opens the application's login, news, update and splash windows on the WPF UI thread. ShowLogin
 * and ShowSplash re-invoke themselves through the application dispatcher when called from another
 * thread. The update dialog is kept in a field so CloseUpdateDialog can close it while it is shown
 * modally. The splash screen is one shared instance that the splash methods show, close, raise and
 * relabel.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views;
using RenveLor.Wpf.Views.Web;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace RenveLor.Wpf.Services
{
    public class LoginService : ILoginService
    {
        public async Task<bool> ShowLogin()
        {
            // 自スレッド以外でこのメソッドが呼ばれた時に例外となるのを防ぐ
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                // Dispatcher.Invoke returns the Task from the UI-thread call, which is then
                // awaited for its result.
                return await dispatcher.Invoke(ShowLogin);
            }

            var canceled = false;
            var view = new LoginDialogView();
            CDI.Resolve<IGoogleAnalyticsService>().TrackView(view.GetType().ToString());

            try
            {
                // A null dialog result counts as false; an exception is logged, waiting for the
                // write to finish, and the method returns false.
                return view.ShowDialog() ?? false;
            }
            catch (Exception ex)
            {
                LogOutputUtil.WriteAsync(LogOutput.Event.Error, "Login", ex.ToString(), 8u).Wait();
            }
            return canceled;
        }

        public void ShowNewsDialog()
        {
            var view = new NewsWindow
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive),
                DataContext = new NewsDialogViewModel()
            };
            view.ShowDialog();
        }

        public void ShowSplash()
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                SplashDialogView.Instance.Show();
            }
            else dispatcher.Invoke(ShowSplash);
        }

        public Tuple<bool, bool> ShowUpdateDialog(bool isMondateyUpdate, bool isLatest)
        {
            var vm = new UpdateDialogViewModel(isMondateyUpdate, this, isLatest);
            // Stored in a field, and the view model gets this service, so CloseUpdateDialog can
            // close it; the tuple is read from the view model after the dialog returns.
            updateWindow = new UpdateDialogView
            {
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = vm
            };

            updateWindow.ShowDialog();
            return Tuple.Create(vm.NeedUpdate, vm.AlwaysCheckUpdate);
        }

        Window updateWindow = null;

        public void CloseUpdateDialog()
        {
            updateWindow?.Close();
        }

        public void CloseSplash()
        {
            SplashDialogView.Instance.Close();
        }

        public void BringSplashToFront()
        {
            SplashDialogView.Instance.Topmost = true;
        }

        public void UpdateSplashStatusLabel(string status)
        {
            SplashDialogView.Instance.SetStatusLabel(status);
        }
    }
}
