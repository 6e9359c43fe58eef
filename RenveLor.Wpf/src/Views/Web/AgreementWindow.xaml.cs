/*
 * Shows the agreement page at the view model's RequestUrl in WebView2, with the page's header and
 * footer hidden by an injected style.
 */
using RenveLor.Core.ViewModels;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;

namespace RenveLor.Wpf.Views.Web
{
    
    public partial class AgreementWindow : WebViewWindow
    {
        protected override WebView2 WebView => webView;
        private AgreementViewModel ViewModel => DataContext as AgreementViewModel;

        public AgreementWindow()
        {
            this.InitializeComponent();
        }
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await WindowLoaded(sender, e);

            try
            {
                // The script runs in each new document before the page's own scripts. The observer
                // waits until documentElement exists, inserts the hiding style once, and
                // disconnects. Doubled braces escape the interpolated string.
                await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync($@"
            new MutationObserver((_, o) => {{
                const root = document.documentElement;
                if (root) {{
                    root.insertAdjacentHTML('afterbegin', '<style>header,footer{{display:none!important}}</style>');
                    o.disconnect();
                }}
            }}).observe(document, {{childList: true, subtree: true}});");
                // Navigation starts only after the script is registered, so the first page also
                // gets the style. Any failure here is swallowed.
                webView.Source = new Uri(ViewModel.RequestUrl);
            }
            catch (Exception) 
            {
            }
        }
    }
}
