using RenveLor.Core.ViewModels;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;

namespace RenveLor.Wpf.Views.Web
{
    /// <summary>
    /// The sign-in or registration page, shown by WebViewDialogService for a WebLoginViewModel.
    /// The view model closes it when the token or the registered user name has arrived.
    /// </summary>
    public partial class WebLoginView : WebViewWindow
    {
        protected override WebView2 WebView => webView;

        public WebLoginView()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await WindowLoaded(sender, e);
            if (DataContext is not WebLoginViewModel viewModel)
            {
                return;
            }
            if (viewModel.NeedHideBack)
            {
                await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(WebLoginViewModel.HideBack);
            }
            webView.Source = new Uri(viewModel.RequestUrl);
            // Waits for the sign-in redirect, when the view model has an address to listen on.
            await viewModel.StartHttpListen();
        }
    }
}
