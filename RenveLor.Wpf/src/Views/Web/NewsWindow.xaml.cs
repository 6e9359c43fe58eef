/*
 * Shows the news page at NewsDialogViewModel's NewsUrl in WebView2 after the base load step has
 * finished. OK runs the view model's OKCommand and then closes the window.
 */
using RenveLor.Core.ViewModels;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;

namespace RenveLor.Wpf.Views.Web
{
    
    public partial class NewsWindow : WebViewWindow
    {
        protected override WebView2 WebView => newsWebView;
        public NewsWindow()
        {
            this.InitializeComponent();
        }
   
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await WindowLoaded(sender, e);
            var viewModel = DataContext as NewsDialogViewModel;
            try
            {
                // A null view model or an invalid URL throws here, and the exception is swallowed,
                // leaving the view empty.
                newsWebView.Source = new Uri(viewModel.NewsUrl);
            }
            catch (Exception)
            {
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as NewsDialogViewModel).OKCommand.Execute();
            this.Close();
        }
    }
}
