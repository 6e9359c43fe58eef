using RenveLor.Core.ViewModels;
using Microsoft.Web.WebView2.Wpf;
using System.Threading.Tasks;
using System.Windows;

namespace RenveLor.Wpf.Views.Web
{
    /// <summary>
    /// Base of the windows that show a web page: the page's messages go to the view model through
    /// <see cref="WebJSReceiver"/>, and the view model's scripts run in the page.
    /// </summary>
    public abstract class WebViewWindow : Window
    {
        /// <summary>
        /// The window's browser control.
        /// </summary>
        protected abstract WebView2 WebView { get; }

        /// <summary>
        /// Makes the browser ready; call it from Loaded before setting the page address.
        /// </summary>
        protected async Task WindowLoaded(object sender, RoutedEventArgs e)
        {
            await WebView.EnsureCoreWebView2Async();
            var viewModel = DataContext as GeneralWebViewModel;
            if (viewModel == null)
            {
                return;
            }
            WebView.CoreWebView2.Settings.UserAgent = viewModel.UserAgentValue;
            WebView.CoreWebView2.WebMessageReceived += (s, args) => WebJSReceiver.Receive(viewModel, args.WebMessageAsJson);
            viewModel.ExecuteScriptHandler += async (s, script) => await WebView.ExecuteScriptAsync(script);
        }
    }
}
