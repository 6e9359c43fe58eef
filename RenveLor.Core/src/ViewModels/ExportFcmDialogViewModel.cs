/*
 * Implements a dialog that sends one FCM byte array to one of four outputs through
 * FcmManager.Instance: save to a file, transfer, USB transfer and Artspira transfer. Each command
 * is built on first read and cached in its backing field. The export, transfer and USB commands
 * log an analytics event before the call; the Artspira command does not. A command closes the
 * dialog only when its output succeeds, so on failure or cancel the user can pick another output.
 * The constructor resolves the services the commands use.
 */
using MvvmCross.ViewModels;
using RenveLor.Core.Models;
using RenveLor.Resources.Strings;
using RenveLor.Core.Services;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// FCMを出力する画面のViewModelクラス
    /// </summary>
    public class ExportFcmDialogViewModel : MvxViewModel
    {
        /// <summary>
        /// FCMデータ
        /// </summary>
        private byte[] FcmData;

        /// <summary>
        /// GoogleAnalyticsのサービス
        /// </summary>
        private IGoogleAnalyticsService gaService;

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        private IBaseDialogService dialogService;

        /// <summary>
        /// Resolved in the constructor and used only by the USB command to show transfer errors.
        /// </summary>
        private IMessageDialogService message;

        /// <summary>
        /// Null until ExportCommand is first read; after that every read returns the same command
        /// instance.
        /// </summary>
        private PropertyBindableCommand exportCommand;

        /// <summary>
        /// エクスポートのコマンド
        /// </summary>
        public PropertyBindableCommand ExportCommand =>
          exportCommand ??
            (exportCommand = new PropertyBindableCommand(
                () => {
                    // GoogleAnalyticsの計測
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Export, "", 1);
                    
                    // SelectAndSaveFile returns a bool, and the dialog closes only on true, so a
                    // cancelled or failed save leaves it open.
                    if (FcmManager.Instance.SelectAndSaveFile(this.FcmData)) {
                        this.dialogService.Dismiss();
                    }
                }));

        private PropertyBindableCommand transferCommand;

        /// <summary>
        /// 転送のコマンド
        /// </summary>
        public PropertyBindableCommand TransferCommand =>
          transferCommand ??
            (transferCommand = new PropertyBindableCommand(
                () => {
                    // GoogleAnalyticsの計測
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_TransferFCM, "", 1);

                    // Same pattern as export: the dialog closes only when TransferFile returns
                    // true.
                    if (FcmManager.Instance.TransferFile(this.FcmData)) {
                        this.dialogService.Dismiss();
                    }
                }));

        private PropertyBindableCommand transferUsbCommand;

        /// <summary>
        /// USB転送のコマンド
        /// </summary>
        public PropertyBindableCommand TransferUsbCommand =>
          transferUsbCommand ??
            (transferUsbCommand = new PropertyBindableCommand(
                () => {
                    // GoogleAnalyticsの計測
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_TransferFCMviaUSB, "", 1);

                    // The result is a tuple whose first item acts as an error flag and whose
                    // second item is passed to the error dialog.
                    var result = FcmManager.Instance.TransferUsbFile(this.FcmData);

                    // When Item1 is true, the error dialog is shown for the FCM transfer kind and
                    // this dialog stays open; when it is false, the dialog closes.
                    if (result.Item1) {
                        message.ShowUsbTransferError(result.Item2, TransferKind.FCM);
                    }
                    else {
                        this.dialogService.Dismiss();
                    }
                }));

        private PropertyBindableCommand transferArtspiraCommand;

        /// <summary>
        /// Artspira転送のコマンド
        /// </summary>
        public PropertyBindableCommand TransferArtspiraCommand =>
          transferArtspiraCommand ??
            (transferArtspiraCommand = new PropertyBindableCommand(
                () => {
                    // No analytics event is logged here, unlike the other three output commands.
                    if (FcmManager.Instance.TransferFileToArtspira(this.FcmData)) {
                        this.dialogService.Dismiss();
                    }
                }));

        /// <summary>
        /// CloseCommand wraps Dismiss as a method group, so the delegate binds to the dialogService
        /// instance in the field when the command is first read.
        /// </summary>
        private PropertyBindableCommand closeCommand;
        /// <summary>
        /// ダイアログを閉じるアクションのコマンド
        /// </summary>
        public PropertyBindableCommand CloseCommand =>
          closeCommand ??
            (closeCommand = new PropertyBindableCommand(this.dialogService.Dismiss));

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="service">ダイアログサービス</param>
        /// <param name="fcmData">FCMデータ</param>
        public ExportFcmDialogViewModel(IBaseDialogService service, byte[] fcmData)
        {
            // The array reference is stored and the same array is passed to every output command.
            FcmData = fcmData;
            this.dialogService = service;

            //サービスの初期化
            this.gaService = CDI.Resolve<IGoogleAnalyticsService>();
            // The services come from the CDI container when the dialog is constructed, so the
            // commands can use them as soon as they are bound.
            this.message = CDI.Resolve<Services.IMessageDialogService>();
        }

        /// <summary>
        /// USBボタンを使用可能にするかどうか。
        /// </summary>
        public bool ShouldEnableForTiling {
            // Always returns false, whatever the dialog's state.
            get { return false; }
        }

        /// <summary>
        /// 転送・USB Visible
        /// </summary>
        public bool TransferUsbVisible => CDI.Resolve<ISupportFunctionService>().IsTransferUsbSupported();
    }
}
