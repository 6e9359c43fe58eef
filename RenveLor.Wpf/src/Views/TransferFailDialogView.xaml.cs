/*
 * On a mouse-up over labelScanCanvas, logs an analytics event and then opens the transfer guide
 * URL in the system's default handler.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using System.Diagnostics;
using System.Windows.Input;

namespace RenveLor.Wpf.Views
{
    /// <summary>TransferFailDialogView.xaml の相互作用ロジック</summary>
    public partial class TransferFailDialogView
    {
        public TransferFailDialogView()
        {
            this.InitializeComponent();
        }

        private void labelScanCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var gaService = CDI.Resolve<IGoogleAnalyticsService>();
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ViewPortalSite1, "", 1);
            // UseShellExecute must be true for a URL to open through the shell; with it false,
            // .NET tries to run the URL as an executable.
            Process.Start(new ProcessStartInfo(URLUtil.GetTransferGuideURL()) { UseShellExecute = true });
        }
    }
}
