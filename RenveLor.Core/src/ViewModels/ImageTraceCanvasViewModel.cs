/*
 * Drives the image trace canvas: it holds the source image bytes and DPI, builds an ImageTraceView
 * once the ScanCanvas manager is initialized, and lets the user paint a mask with ink tools.
 * Previews and final traces run through ImageTraceManager.Instance inside an indicator dialog. The
 * EIT_OPTION path uses the captured mask bytes; the other trace types crop by the rounded
 * selection rectangle. The mask is captured from the ink canvas on mouse-up, in AllClear, or on
 * demand before an EIT preview. It is cleared by UpdateImage and by a successful preview that
 * changes the trace mode. Members that use imageTraceView need the manager-initialized handler to
 * have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas;
using MvvmCross.ViewModels;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using MvvmCross.Plugin.Messenger;
using ScanCanvas.Canvas;
using ScanCanvas.Structures;
using ScanCanvas.Selection;
using MvvmCross;

namespace RenveLor.Core.ViewModels
{
    using ImageTraceManager = RenveLor.Core.Models.ImageTraceManager;
    public class ImageTraceCanvasViewModel : DrawableViewModel
    {
        /// <summary>
        /// Each value is a sign, +1 to zoom in and -1 to zoom out, which getZoomScaleStep
        /// multiplies by ZOOM_SCALE_RATE.
        /// </summary>
        public enum ZOOM_TYPE
        {
            ZOOM_IN = 1,
            ZOOM_OUT = 1 * -1
        };
        /// <summary>
        /// Raised after imageMaskData has been recaptured from the ink canvas, on mouse-up and in
        /// AllClear.
        /// </summary>
        public event Action OnCreateDrawData;

        /// <summary>
        /// Created in the manager-initialized handler and null before it runs.
        /// </summary>
        private ScanCanvas.ImageTrace.ImageTraceView imageTraceView;

        /// <summary>
        /// Mask bytes rasterized from the ink canvas at the image's pixel size; null means no mask
        /// has been captured for the current image or trace mode.
        /// </summary>
        private byte[] imageMaskData;

        /// <summary>
        /// The first entry of ManagerList, or the default value when the list is empty.
        /// </summary>
        public ScanCanvas.Manager ImageTraceCanvasManager {
            get {
                return this.ManagerList.FirstOrDefault();
            }
        }

        #region Frame

        /// <summary>
        /// The selection frame in original-image pixels, or an empty Rect before imageTraceView
        /// exists; each read asks the view again.
        /// </summary>
        public ScanCanvas.Structures.Rect SelectedRect => imageTraceView?.GetSelectionFrameCoordinateOnOriginalImage() ?? new ScanCanvas.Structures.Rect();

        /// <summary>
        /// Math.Round defaults to rounding halves to even, so 10.5 becomes 10 and 11.5 becomes 12;
        /// non-EIT trace calls then cast these values to int.
        /// </summary>
        private ScanCanvas.Structures.Rect RoundedSelectedRect => 
            new ScanCanvas.Structures.Rect(
                Math.Round(SelectedRect.Left),
                Math.Round(SelectedRect.Top),
                Math.Round(SelectedRect.Width),
                Math.Round(SelectedRect.Height));

        /// <summary>
        /// 選択しているイメージの左上位置 (画素)
        /// </summary>
        public double SelectedImageLeft => SelectedRect.Left;
        /// <summary>
        /// 選択しているイメージの左上位置 (画素)
        /// </summary>
        public double SelectedImageTop => SelectedRect.Top;
        /// <summary>
        /// 選択しているイメージの幅 (画素)
        /// </summary>
        public double SelectedImageWidth => SelectedRect.Width;
        /// <summary>
        /// 選択しているイメージの幅 (画素)
        /// </summary>
        public double SelectedImageHeight => SelectedRect.Height;
        /// <summary>
        /// 選択しているイメージの左上位置 (SC単位)
        /// </summary>
        public double SelectedLeftSC =>
            ScanCanvas.Geometry.UnitConverter.PixelToSC(this.SelectedImageLeft, this.HorizontalDpi);
        /// <summary>
        /// 選択しているイメージの左上位置 (SC単位)
        /// </summary>
        public double SelectedTopSC =>
            ScanCanvas.Geometry.UnitConverter.PixelToSC(this.SelectedImageTop, this.VerticalDpi);
        /// <summary>
        /// 選択しているイメージの幅 (SC単位)
        /// </summary>
        public double SelectedWidthSC =>
            ScanCanvas.Geometry.UnitConverter.PixelToSC(this.SelectedImageWidth, this.HorizontalDpi);
        /// <summary>
        /// 選択しているイメージの幅 (SC単位)
        /// </summary>
        public double SelectedHeightSC =>
            ScanCanvas.Geometry.UnitConverter.PixelToSC(this.SelectedImageHeight, this.VerticalDpi);
        #endregion

        /// <summary>
        /// DEFAULT_SCALE is the percent that UpdateImage resets to, and ZOOM_SCALE_RATE is the
        /// number of percent points in one zoom step.
        /// </summary>
        const double DEFAULT_SCALE = (double)100;
        const int ZOOM_SCALE_RATE = 10;

        /// <summary>
        /// ペンの太さ
        /// </summary>
        private const int penWidth = 60;

        /// <summary>
        /// ペンの高さ
        /// </summary>
        private const int penHeight = 60;

        /// <summary>
        /// 消しゴムの太さ
        /// </summary>
        private const int eraserWidth = 436;

        /// <summary>
        /// 消しゴムの高さ
        /// </summary>
        private const int eraserHeight = 436;

        /// <summary>
        /// 描画色定義 - 追加
        /// </summary>
        private const string AddColor = "#FFFF00FF";

        /// <summary>
        /// 描画色定義 - 削除
        /// </summary>
        private const string DeleteColor = "#FF00FF00";

        /// <summary>
        /// Taken from the image or the caller's Dpi, then replaced by the DPI returned from a
        /// preview.
        /// </summary>
        public float HorizontalDpi { get; private set; }
        public float VerticalDpi { get; private set; }

        /// <summary>
        /// The current source image bytes, passed to every preview and trace call.
        /// </summary>
        public byte[] ImageBinData { get; private set; }

        /// <summary>
        /// The image size, used as the target size when the ink canvas is rasterized into the mask.
        /// </summary>
        private int imageWidth;
        private int imageHeight;

        /// <summary>
        /// isEitProc is set by an EIT preview and isUpdateImage by UpdateImage; when both are set,
        /// a successful preview reloads with an ink canvas and clears both flags.
        /// </summary>
        private bool isEitProc;
        private bool isUpdateImage;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="imageData">画像データ(BinData)</param>
        public ImageTraceCanvasViewModel(byte[] imageData, Dpi dpi) : base(15)
        {
            // Only image information is read here; the view is built later, when the manager is
            // initialized.
            updateImageInfo(imageData, dpi);

            // Subscribed here and unsubscribed in Dispose.
            this.OnManagerInitialized += this.ImageTraceCanvasViewModel_OnManagerInitialized;
        }

        /// <summary>
        /// Registers the three ImageTraceView cursor names against the app's add, reduce and erase
        /// cursor kinds.
        /// </summary>
        protected override void SetToolModeCursor()
        {
            var cursorService = Mvx.IoCProvider.Resolve<ICursorService>();

            cursorService.RegisterUserCursor(ScanCanvas.ImageTrace.ImageTraceView.EITCursorNames.AddCursor, CursorKind.IncreaseStroke);
            cursorService.RegisterUserCursor(ScanCanvas.ImageTrace.ImageTraceView.EITCursorNames.DeleteCursor, CursorKind.ReduceStroke);
            cursorService.RegisterUserCursor(ScanCanvas.ImageTrace.ImageTraceView.EITCursorNames.EraserCursor, CursorKind.Erase);
        }

        /// <summary>
        /// Size and DPI are read from the bytes; a non-null caller Dpi overrides the detected one
        /// through ??, and the width and height are truncated to int.
        /// </summary>
        private void updateImageInfo(byte[] imageData, Dpi imageDpi = null)
        {
            this.ImageBinData = imageData;

            var (size, dpi) = ImageTraceManager.Instance.GetImageSizeAndDpi(this.ImageBinData);
            dpi = imageDpi ?? dpi;

            this.imageWidth = (int)size.W;
            this.imageHeight = (int)size.H;
            this.HorizontalDpi = dpi.HorizontalDpi;
            this.VerticalDpi = dpi.VerticalDpi;
        }

        /// <summary>
        /// The handler is detached before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            this.OnManagerInitialized -= this.ImageTraceCanvasViewModel_OnManagerInitialized;
            base.Dispose();
        }

        /// <summary>
        /// The order matters: apply default settings, build the view on the manager, hook mouse-up,
        /// load the image (with an ink canvas only if EIT is supported), then switch the ink canvas
        /// through HiddenInkCanvas.
        /// </summary>
        private void ImageTraceCanvasViewModel_OnManagerInitialized()
        {
            CanvasSettingManager.Instance.SetImageTraceViewDefaultSetting(this.ImageTraceCanvasManager);

            this.imageTraceView = new ScanCanvas.ImageTrace.ImageTraceView(this.ImageTraceCanvasManager, 14d);

            this.ImageTraceCanvasManager.CanvasManager.CanvasBack.InkCanvasMouseLeftButtonUp += this.CanvasBack_InkCanvasMouseLeftButtonUp;

            this.LoadImage(this.ImageBinData, CDI.Resolve<ISupportFunctionService>().IsEITSupported());

            this.HiddenInkCanvas();
        }

        /// <summary>
        /// Every left-button release rasterizes the whole ink canvas into the mask at image size
        /// using the screen DPI, then raises OnCreateDrawData.
        /// </summary>
        private void CanvasBack_InkCanvasMouseLeftButtonUp(object sender, SCMouseEventArgs e)
        {
            var dpi = ImageTraceManager.Instance.GetScreenDpi();

            this.imageMaskData = this.ImageTraceCanvasManager.CanvasManager.CanvasBack.GetDrawData(this.imageWidth, this.imageHeight, dpi.HorizontalDpi, dpi.VerticalDpi);
            this.OnCreateDrawData?.Invoke();
        }


        /// <summary>
        /// プロセスを実行する
        /// </summary>
        /// <param name="traceOutsideEdge">外縁推定</param>
        /// <param name="smoothingLevel">平滑化レベル</param>
        /// <param name="changeTraceMode">トレースモードが変更されたか</param>
        public ImageTraceManager.ImageTraceResult PreviewImageTrace(ImageTraceManager.TraceProcType traceProcType, int colorCount, bool shouldIncludeBackground, bool traceOutsideEdge, ImageTraceManager.SmoothingLevel smoothingLevel, bool changeTraceMode)
        {
            // indicatorDialog.Show runs the lambda and returns its tuple: a result code, the
            // preview image bytes and a DPI.
            var indicatorDialog = CDI.Resolve<IIndicatorDialogService>();

            Tuple<ImageTraceManager.ImageTraceResult, byte[], Dpi> results = null;

            // On the EIT path an existing mask is reused; if none exists, the selector is hidden
            // and a mask is captured now.
            if (traceProcType == ImageTraceManager.TraceProcType.EIT_OPTION) {
                this.isEitProc = true;
                // 新たにトレースモードが指定された(＝未マスク状態)場合は、アプリ内でマスク画像を作る
                if (this.imageMaskData == null) {
                    // プロセス開始時には選択枠を消す
                    this.ImageTraceCanvasManager.CanvasManager.CanvasSelect.HiddenSelector();

                    var dpi = ImageTraceManager.Instance.GetScreenDpi();

                    this.imageMaskData = this.ImageTraceCanvasManager.CanvasManager.CanvasBack.GetDrawData(this.imageWidth, this.imageHeight, dpi.HorizontalDpi, dpi.VerticalDpi);

                }

                // The EIT preview sends the selection frame's element points together with the
                // mask.
                results = indicatorDialog.Show(() => {

                    var calcPoints = this.imageTraceView.GetSelectionFrameElementPoints();

                    return ImageTraceManager.Instance.CreateEnhancePreviewDataAdvance(this.ImageBinData, this.imageMaskData, calcPoints, smoothingLevel, traceOutsideEdge);
                });
            }
            else {
                // プロセス終了時には選択枠を表示する
                this.ImageTraceCanvasManager.CanvasManager.CanvasSelect.VisibleSelector();

                // Other trace types crop by the rounded rectangle; for example (10.4, 20.6, 99.5,
                // 50) becomes 10, 21, 100, 50.
                results = indicatorDialog.Show(() => {
                    var rect = this.RoundedSelectedRect;
                    return ImageTraceManager.Instance.CreatePreviewData(this.ImageBinData, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height, traceProcType, colorCount, shouldIncludeBackground);
                });
            }
           
            // On success with changeTraceMode, the mask is dropped so the next EIT preview
            // captures a new one.
            if (results.Item1 == ImageTraceManager.ImageTraceResult.SUCCESS) {
                if (changeTraceMode) {
                    this.imageMaskData = null;
                }

                //　元画像の更新以外の場合はインクキャンバスを表示する
                if (this.isUpdateImage && isEitProc) {
                    // After UpdateImage followed by an EIT preview, the ink canvas is always
                    // recreated and both flags are reset.
                    this.LoadImage(results.Item2, true);
                    this.isUpdateImage = false;
                    this.isEitProc = false;
                }
                else
                {
                    // Otherwise the ink canvas is recreated only when the trace mode changed.
                    this.LoadImage(results.Item2, changeTraceMode);
                }

                // The returned DPI replaces the current one, so later pixel-to-SC conversions use
                // it.
                this.HorizontalDpi = results.Item3.HorizontalDpi;
                this.VerticalDpi = results.Item3.VerticalDpi;
            }
            else if (results.Item1 == ImageTraceManager.ImageTraceResult.N001_GRAPHCUT_FAILED) {
                // A graph-cut failure still loads the returned image and DPI, but the mask and
                // flags are kept.
                this.LoadImage(results.Item2, changeTraceMode);

                this.HorizontalDpi = results.Item3.HorizontalDpi;
                this.VerticalDpi = results.Item3.VerticalDpi;
            }

            // Other result codes leave the canvas, mask and DPI unchanged; the code is returned
            // for the caller to handle.
            return results.Item1;

        }

        /// <summary>
        /// Runs the final trace with the same branching as the preview, but the EIT path sends no
        /// frame points and passes imageMaskData as it stands, without capturing a mask when it is
        /// null.
        /// </summary>
        public Tuple<ImageTraceManager.ImageTraceResult, List<ScanCanvas.Figure.UnionDivide.SVGPathAttr>> ExecuteImageTrace(ImageTraceManager.TraceProcType traceProcType, int colorCount, bool shouldIncludeBackground, bool traceOutsideEdge, ImageTraceManager.SmoothingLevel smoothingLevel)
        {
            var indicatorDialog = CDI.Resolve<IIndicatorDialogService>();

            return indicatorDialog.Show(() => {
                if (traceProcType == ImageTraceManager.TraceProcType.EIT_OPTION) {
                    return ImageTraceManager.Instance.CreateEnhanceImageTraceData(this.ImageBinData, this.imageMaskData, smoothingLevel, traceOutsideEdge);
                }

                var rect = this.RoundedSelectedRect;

                return ImageTraceManager.Instance.CreateImageTraceData(this.ImageBinData, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height, traceProcType, colorCount, shouldIncludeBackground);
            });
        }

        /// <summary>
        /// Builds a background image from the bytes; with createInkCanvas set, it also puts the ink
        /// canvas in erase mode with the pen size and DeleteColor.
        /// </summary>
        private void LoadImage(byte[] imageFile, bool createInkCanvas)
        {
            var bgImage = this.ImageTraceCanvasManager.FreeFormFactory.CreateBackgroundImage(imageFile);

            this.imageTraceView.LoadImage(bgImage, createInkCanvas);

            if (createInkCanvas) {
                this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ERASE, penWidth, penHeight, DeleteColor);
            }
        }

        /// <summary>
        /// Clears the image, mask and flags, marks an update, reads the new size and DPI (a null
        /// dpi keeps the detected one), reloads the image and resets zoom to DEFAULT_SCALE.
        /// </summary>
        public void UpdateImage(byte[] byteData, Dpi dpi = null)
        {
            this.ImageBinData = null;
            this.imageMaskData = null;
            this.isUpdateImage = true;

            this.updateImageInfo(byteData, dpi);

            this.LoadImage(this.ImageBinData, CDI.Resolve<ISupportFunctionService>().IsEITSupported());

            // The zoom setting is created before ScalePercent changes and updated after it;
            // changeZoomScale uses the same sequence.
            var setting = new CanvasSettingOnZoom(ImageTraceCanvasManager.CanvasManager);
            ImageTraceCanvasManager.CanvasManager.ScalePercent = DEFAULT_SCALE;
            setting.Update();
        }

        /// <summary>
        /// ズームタイプ(インまたはアウト)に基づいてズームスケールのステップ量を計算する
        /// </summary>
        /// <param name="zoomtype">ズームタイプ(インまたはアウト)</param>
        /// <returns>ズーム量(値がプラスではズームイン、値がマイナスではズームアウト)</returns>
        private int getZoomScaleStep(ZOOM_TYPE zoomtype)
        {
            // ZOOM_IN gives 10 * 1 = 10 and ZOOM_OUT gives 10 * -1 = -10.
            return ZOOM_SCALE_RATE * (int)zoomtype;
        }

        /// <summary>
        /// 選択枠の中心点（単位:SC）
        /// </summary>
        private ScanCanvas.Structures.DoublePoint GetSelectionCenterPoint()
        {
            // The centre of the selection frame in canvas coordinates is converted to screen
            // coordinates and used as the zoom anchor.
            var canvasCoord = this.imageTraceView.GetSelectionFrameCoordinateOnCanvas().CenterPoint;

            return ScanCanvas.Global.NativeOperator.CanvasToScreen(this.ImageTraceCanvasManager, canvasCoord.X, canvasCoord.Y);
        }

        /// <summary>
        /// ズームイン
        /// </summary>
        public void ZoomIn()
        {
            this.changeZoomScale(this.getZoomScaleStep(ZOOM_TYPE.ZOOM_IN));
        }

        /// <summary>
        /// ズームアウト
        /// </summary>
        public void ZoomOut()
        {
            this.changeZoomScale(this.getZoomScaleStep(ZOOM_TYPE.ZOOM_OUT));
        }

        /// <summary>
        /// 指定されたスケール量(値がプラスではズームイン、値がマイナスではズームアウト)に応じた値でズームスケールを更新する
        /// </summary>
        /// <param name="zoomScaleStep">スケール量(値がプラスではズームイン、値がマイナスではズームアウト)</param>
        private void changeZoomScale(int zoomScaleStep)
        {
            var centerPoint = this.GetSelectionCenterPoint();

            var setting = new ScanCanvas.Canvas.CanvasSettingOnZoom(this.ImageTraceCanvasManager.CanvasManager, centerPoint.X, centerPoint.Y);

            // Adds the step to the current percent: 100 becomes 110 on zoom in and 90 on zoom out,
            // with no bound applied here.
            this.ImageTraceCanvasManager.CanvasManager.ScalePercent = this.ImageTraceCanvasManager.CanvasManager.ScalePercent + zoomScaleStep;

            setting.Update();

        }

        /// <summary>
        /// 操作ツールを追加に設定する
        /// </summary>
        public void AddDrawArea()
        {
            // Each tool switch ends element mode and resets with INK_MODE_ADD at size zero before
            // setting the tool's mode.
            this.EndElementMode();
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ADD, 0, 0, null);
            // Draws with a 60 by 60 pen in AddColor.
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_DRAW, penWidth, penHeight, AddColor);
        }

        /// <summary>
        /// 操作ツールを削除に設定する
        /// </summary>
        public void DeleteDrawArea()
        {
            this.EndElementMode();
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ADD, 0, 0, null);
            // Erase mode uses the same pen size with DeleteColor, the same setup LoadImage
            // applies.
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ERASE, penWidth, penHeight, DeleteColor);
        }

        public void Eraser()
        {
            this.EndElementMode();
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ADD, 0, 0, null);
            // The eraser uses its larger size and no color.
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ERASER, eraserWidth, eraserHeight, null);
        }

        public void AllClear()
        {
            // All ink is cleared, then the now-blank mask is captured and announced, so
            // imageMaskData is not null afterwards.
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ALLERASE, 0, 0, null);

            var dpi = ImageTraceManager.Instance.GetScreenDpi();

            this.imageMaskData = this.ImageTraceCanvasManager.CanvasManager.CanvasBack.GetDrawData(this.imageWidth, this.imageHeight, dpi.HorizontalDpi, dpi.VerticalDpi);
            this.OnCreateDrawData?.Invoke();
        }

        /// <summary>
        /// Order: leave element mode, clear the ink and capture the mask, reset the frame, then
        /// re-enter element mode when asked.
        /// </summary>
        public void ResetAll(bool isElementMode)
        {
            this.EndElementMode();
            this.AllClear();
            this.imageTraceView.ResetFrame();
            if (isElementMode) {
                this.EnterElementMode();
            }
        }

        /// <summary>
        /// Hides the selector and sets INK_MODE_VISIBLE, the same mode HiddenInkCanvas sets.
        /// </summary>
        public void VisibleDraw()
        {
            // 選択枠を非表示にする
            this.ImageTraceCanvasManager.CanvasManager.CanvasSelect.HiddenSelector();

            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_VISIBLE, 0, 0, null);
        }

        /// <summary>
        /// Sets INK_MODE_ADD at size zero, the same call the tool methods use as their reset step.
        /// </summary>
        public void VisibleInkCanvas()
        {
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_ADD, 0, 0, null);
        }

        public void HiddenInkCanvas()
        {
            this.ImageTraceCanvasManager.CanvasManager.ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode.INK_MODE_VISIBLE, 0, 0, null);
        }

        /// <summary>
        /// Moves the first selected item out of the selection manager into the element manager,
        /// switches to ElementSelection, updates both managers, then limits the element frame to
        /// the image rectangle.
        /// </summary>
        public void EnterElementMode()
        {
            // 選択枠を表示する
            this.ImageTraceCanvasManager.CanvasManager.CanvasSelect.VisibleSelector();

            // 元データを取得
            var originalFreeForm = this.ImageTraceCanvasManager.SelectionManager.Items[0] as ScanCanvas.IFreeForm;

            //　新たにElement編集状態にするので、一度マネージャーからは削除
            this.ImageTraceCanvasManager.SelectionManager.Clear();

            // 要素編集状態へ
            this.ImageTraceCanvasManager.ElementManager.Select(originalFreeForm, true);
            // The state is set after the element is selected and before both managers update.
            this.ImageTraceCanvasManager.SelectionManager.SelectionState = SelectionState.ElementSelection;

            this.ImageTraceCanvasManager.SelectionManager.Update();
            this.ImageTraceCanvasManager.ElementManager.Update();

            // 要素編集用の設定を再度
            ScanCanvas.ImageTrace.ImageTraceUtils.SetElementFrameForImageTrace(this.ImageTraceCanvasManager.ElementManager, this.imageTraceView.ImageRect);
        }


        /// <summary>
        /// Hides the selector, ends element mode and refreshes the selection manager; every tool
        /// method calls this first.
        /// </summary>
        public void EndElementMode()
        {
            // 選択枠を非表示にする
            this.ImageTraceCanvasManager.CanvasManager.CanvasSelect.HiddenSelector();

            this.ImageTraceCanvasManager.ElementManager.EndMode();

            this.ImageTraceCanvasManager.SelectionManager.Update();
        }
    }
}
