/*
 * Extension methods on IBaseDialogService that each build one dialog view model from the service
 * and the caller's context and hand it to ShowWindow. Most return nothing. The image trace
 * overloads and the DXF setting method read a value from the view model after ShowWindow returns
 * and pass it back to the caller. The three public image trace overloads differ only in the data
 * source they give ImageTraceDialogViewModel. All three funnel into one private overload, which,
 * like the tiling dialog method, disposes its view model once ShowWindow returns.
 */
using RenveLor.Core.Models;
using RenveLor.Core.ViewModels;
using System;
using RenveLor.Core.ViewModels.Sticker;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// The service is also passed into each view model constructor, so every dialog holds the same
    /// service that showed it.
    /// </summary>
    public static class BaseDialogServiceExtension
    {
        #region ダイアログ表示
        /// <summary>
        /// オフセットダイアログを表示する
        /// </summary>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        public static void ShowOffsetDialog(this IBaseDialogService service, CanvasViewModel canvasViewModel)
        {
            // The offset, weeding box and rhinestone count view models take the canvas view model
            // before the service, while the others here take the service first; keep that order
            // when changing parameters.
            service.ShowWindow(new OffsetDialogViewModel(canvasViewModel, service));
        }

        /// <summary>
        /// シェイプストレッチダイアログ表示
        /// </summary>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        /// <param name="orgW">シェイプの幅</param>
        /// <param name="orgH">シェイプの高さ</param>
        /// <param name="cancelButtonPressedAction">キャンセル時に実行するアクション</param>
        public static void ShowShapeStretchDialog(this IBaseDialogService service, CanvasViewModel canvasViewModel, double orgW, double orgH, Action cancelButtonPressedAction)
        {
            // The original width and height and the cancel action go straight to the view model;
            // this method neither runs the action itself nor returns a result.
            service.ShowWindow(new ShapeStretchDialogViewModel(canvasViewModel, service, orgW, orgH, cancelButtonPressedAction));
        }

        /// <summary>
        /// Aboutダイアログ表示
        /// </summary>
        public static void ShowAboutDialog(this IBaseDialogService service)
        {
            service.ShowWindow(new AboutDialogViewModel(service));
        }

        /// <summary>
        /// ライセンスダイアログ表示
        /// </summary>
        public static void ShowLicenseDialog(this IBaseDialogService service)
        {
            service.ShowWindow(new LicenseDialogViewModel(service));
        }

        /// <summary>
        /// 認証情報ダイアログ表示
        /// </summary>
        public static void ShowAuthentificationInformationDialog(this IBaseDialogService service)
        {
            service.ShowWindow(new AuthenticationInformationViewModel(service));
        }

        /// <summary>
        /// 画像をトレースしダイアログを表示する
        /// </summary>
        /// <param name="imageFilePath">トレースする画像ファイル</param>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        /// <returns>ダイアログ処理結果</returns>
        public static bool ShowImageTraceDialog(this IBaseDialogService service, string imageFilePath ,CanvasViewModel canvasViewModel)
        {
            // Only the constructor overload differs between the file path, scan data and free-form
            // variants; the showing and result logic lives in the private overload below.
            return ShowImageTraceDialog(service, new ImageTraceDialogViewModel(service, imageFilePath, canvasViewModel));
        }

        /// <summary>
        /// スキャンデータを描画するダイアログを表示
        /// </summary>
        /// <param name="scanData">トレースするスキャンデータ</param>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        /// <returns>ダイアログ処理結果</returns>
        public static bool ShowImageTraceDialog(this IBaseDialogService service, ScanData scanData, CanvasViewModel canvasViewModel)
        {
            return ShowImageTraceDialog(service, new ImageTraceDialogViewModel(service, scanData, canvasViewModel));
        }

        /// <summary>
        /// 図形データを描画するダイアログを表示
        /// </summary>
        /// <param name="freeForm">描画する図形</param>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        /// <returns>ダイアログ処理結果</returns>
        public static bool ShowImageTraceDialog(this IBaseDialogService service, ScanCanvas.IFreeForm freeForm, CanvasViewModel canvasViewModel)
        {
            return ShowImageTraceDialog(service, new ImageTraceDialogViewModel(service, freeForm, canvasViewModel));
        }

        /// <summary>
        /// ImageTraceDialog表示
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        private static bool ShowImageTraceDialog(this IBaseDialogService service, ImageTraceDialogViewModel viewModel)
        {
            // The using block disposes the view model when the method returns, after the result
            // has been read.
            using (viewModel)
            {
                service.ShowWindow(viewModel);
                // IsCloseParentDialog is read inside the using block, before Dispose runs, and
                // becomes the return value of every public image trace overload.
                return viewModel.IsCloseParentDialog;
            }
        }

        /// <summary>
        /// イメージトレースファイル選択結果ダイアログ表示
        /// </summary>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        public static void ShowImageTraceFileSelectDialog(this IBaseDialogService service, CanvasViewModel canvasViewModel)
        {
            service.ShowWindow(new ImageTraceFileSelectDialogViewModel(service, canvasViewModel));
        }


        /// <summary>
        /// データ転送（転送成功） Success ダイアログ表示
        /// </summary>
        public static void ShowTransferSuccessDialog(this IBaseDialogService service, TransferType transferType= TransferType.SendFcmToScanNCut)
        {
            // When no transfer type is given, the default enum member is passed; the fail dialog
            // below uses the same default.
            service.ShowWindow(new TransferSuccessDialogViewModel(service, transferType));
        }

        /// <summary>
        /// データ転送（転送失敗） Failダイアログ表示
        /// </summary>
        public static void ShowTransferFailDialog(this IBaseDialogService service, TransferType failType = TransferType.SendFcmToScanNCut)
        {
            service.ShowWindow(new TransferFailDialogViewModel(service, failType));
        }

        /// <summary>
        /// 言語設定ダイアログを表示する
        /// </summary>
        public static void ShowLanguageSettingDialog(this IBaseDialogService service)
        {
            service.ShowWindow(new LanguageSettingDialogViewModel(service));
        }

        /// <summary>
        /// 機能「親子取り」Dialog
        /// WeedingBoxDialogViewModel
        /// </summary>
        /// <param name="canvasViewModel">CanvasViewModel</param>
        public static void ShowWeedingBoxDialog(this IBaseDialogService service, CanvasViewModel canvasViewModel)
        {
            service.ShowWindow(new WeedingBoxDialogViewModel(canvasViewModel, service));
        }

        /// <summary>
        /// RhinestoneCountDialog表示
        /// </summary>
        /// <param name="canvasViewModel">CanvasViewModel</param>
        /// <param name="rhinestoneViewModel">RhinestoneViewModel</param>
        public static void ShowRhinestoneCountDialog(this IBaseDialogService service, CanvasViewModel canvasViewModel, RhinestoneViewModel rhinestoneViewModel)
        {
            service.ShowWindow(new RhinestoneCountDialogViewModel(canvasViewModel, rhinestoneViewModel, service));
        }

        public static void ShowStickerDialog(this IBaseDialogService service)
        {
            service.ShowWindow(new StickerDialogViewModel(service));
        }

        /// <summary>
        /// ステッカー追加ダイアログを表示する
        /// </summary>
        /// <param name="viewModel"></param>
        public static void ShowStickerAddDialog(this IBaseDialogService service, StickerCanvasViewModel viewModel)
        {
            service.ShowWindow(new StickerAddViewModel(service, viewModel));
        }

        /// <summary>
        /// FCMエクスポート（共有）ダイアログ表示
        /// </summary>
        public static void ShowExportDialog(this IBaseDialogService service,byte[] fcmData)
        {
            // The byte array is passed to the view model as given, with no null or length check
            // here.
            service.ShowWindow(new ExportFcmDialogViewModel(service, fcmData));
        }

        /// <summary>
        /// タイリング設定ダイアログを表示する
        /// </summary>
        /// <param name="canvasViewModel">キャンバスの機能提供ViewModel</param>
        public static void ShowTilingSettingDialog(this IBaseDialogService service, CanvasViewModel canvasViewModel)
        {
            // The using statement without braces covers only the ShowWindow call, so the view
            // model is disposed as soon as ShowWindow returns.
            using (var dialogViewModel = new TilingSettingDialogViewModel(service, canvasViewModel))
                service.ShowWindow(dialogViewModel);
        }
        #endregion
	
		
        /// <summary>
        /// DXF読込設定ダイアログを表示する
        /// </summary>
        /// <returns>設定した拡大率</returns>
        public static double ShowDxfSettingDialog(this IBaseDialogService service)
        {
            DxfSettingDialogViewModel viewModel = new DxfSettingDialogViewModel(service);
            service.ShowWindow(viewModel);
            // Scale is read from the view model after ShowWindow returns and becomes the
            // enlargement factor returned to the caller.
            return viewModel.Scale;
        }
    }
}
