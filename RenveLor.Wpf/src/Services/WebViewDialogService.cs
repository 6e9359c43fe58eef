/*
 * Shows the web-related modal dialogs and returns a result that is read from the view model after
 * each dialog closes. The account-management window is set up here, while the other dialogs go
 * through the inherited ShowWindow(vm). The agreement dialog runs through the application
 * dispatcher, so it can be requested from a non-UI thread.
 */
using System.Linq;
using System.Windows;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views.Web;

namespace RenveLor.Wpf.Services {
    public class WebViewDialogService : BaseDialogService, IWebViewDialogService {
        public bool ShowAccountManageDialog(AccountManagementDialogViewModel vm) {
            window = new AccountManagementWindow();
            // SingleOrDefault gives a null owner when no window is active, and throws if more than
            // one window is active.
            window.Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.DataContext = vm;
            window.ResizeMode = ResizeMode.NoResize;
            window.SourceInitialized += (obj, args) => {
                TORMENEX.Utils.WindowUtil.HideIcon(obj as Window);
            };
            CDI.Resolve<IGoogleAnalyticsService>().TrackView(window.GetType().ToString());
            // ShowDialog blocks until the window closes, so the flag read next reflects what the
            // user did.
            window.ShowDialog();
            return vm.RequireGetActivateInfo;
        }

        public string ShowWebLoginDialog(WebLoginViewModel vm) {
            ShowWindow(vm);
            return vm.AccessToken;
        }

        public string ShowWebRegisterDialog(WebLoginViewModel vm) {
            ShowWindow(vm);
            return vm.UserName;
        }

        public bool ShowWebAgreementDialog(AgreementViewModel vm) {
            // Dispatcher.Invoke is synchronous, so Agreed is read only after the dialog has
            // returned.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                ShowWindow(vm);
            });
            return vm.Agreed;
        }
    }
}
