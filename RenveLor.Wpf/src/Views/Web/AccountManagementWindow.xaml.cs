/*
 * Hosts an account-management web page in WebView2. On load, it gets the URL from the view model
 * and navigates there. After each completed navigation it passes the current address to
 * LoadedCommand. Downloads are sent to a temporary path that the view model supplies. The view
 * model can cancel a download by raising DownloadCanceled with that download's path, and the
 * cancel handler is removed when the download completes. Closing the window clears DataContext.
 */
using RenveLor.Core.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;

namespace RenveLor.Wpf.Views.Web
{
    public partial class AccountManagementWindow : WebViewWindow
    {
        protected override WebView2 WebView => accountWebView;
        private AccountManagementDialogViewModel ViewModel => DataContext as AccountManagementDialogViewModel;

        public AccountManagementWindow()
        {
            this.InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Awaited before CoreWebView2 is used below, because CoreWebView2 is null until the
            // control has been initialized.
            await WindowLoaded(sender, e);
            accountWebView.NavigationCompleted += AccountWebView_NavigationCompleted;
            accountWebView.CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;

            // Any exception from fetching the URL or building the Uri is swallowed, and the window
            // is left without a page.
            try
            {
                var url = await this.ViewModel.GetAccountManagementUrl();
                if (string.IsNullOrEmpty(url))
                {
                    Close();
                }
                accountWebView.Source = new Uri(url);
            }
            catch (Exception)
            {
            }
        }

        private void AccountWebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Sends the full address after every navigation, including navigations inside the
            // page, not only the first load.
            this.ViewModel.LoadedCommand.Execute(accountWebView.Source.AbsoluteUri);
        }

        private void CoreWebView2_DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            // The deferral is completed when the using block ends, after the save path or the
            // cancel choice below has been set.
            using (var _ = e.GetDeferral())
            {
                // e.ResultFilePath is read when the callback runs, after it has been set to the
                // temp path, so only the download the view model names is cancelled.
                Action<string> downloadCanceled = path =>
                {
                    if (path == e.ResultFilePath)
                    {
                        e.DownloadOperation.Cancel();
                    }
                };

                // Ignores every state except Completed. On completion it reports the final file
                // path and unsubscribes the cancel callback, so finished downloads are no longer
                // matched.
                e.DownloadOperation.StateChanged += (a, b) =>
                {
                    var operation = a as CoreWebView2DownloadOperation;
                    if (operation.State != CoreWebView2DownloadState.Completed)
                    {
                        return;
                    }

                    ViewModel.DownloadCompleted(operation.ResultFilePath);
                    ViewModel.DownloadCanceled -= downloadCanceled;
                };
                // Handled suppresses WebView2's built-in download UI, so the download runs
                // silently.
                e.Handled = true;
                var tempPath = this.ViewModel?.GetSaveFileTempPath();
                this.ViewModel.DownloadCanceled += downloadCanceled;
                // With no temp path the download is cancelled instead of being saved to the
                // default location.
                if (!string.IsNullOrEmpty(tempPath))
                {
                    e.ResultFilePath = tempPath;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Releasing the view model on close lets it go out of use together with the window.
            DataContext = null;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
