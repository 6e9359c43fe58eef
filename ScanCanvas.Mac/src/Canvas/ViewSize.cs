/*
 * Tracks the zoom scale together with the canvas and viewport sizes, and keeps the scroll view's
 * document view large enough for all drawn content. Setting Scale first resizes the document frame
 * to ContentSize times scale. It then passes the scale and the document size in canvas units to
 * each registered scalable view, and finally refreshes every figure view. Origin, ViewPortRect and
 * CanvasRect centre the canvas and viewport inside the document by dividing the frame size by
 * scale. Until ScrollView is assigned, the sizing methods return early and the rectangle
 * properties return zero values.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Managers;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    public partial class ViewSize
    {
        /// <summary>
        /// Backing field read directly by the size calculations, which divide document sizes by it.
        /// </summary>
        double scale;
        /// <summary>
        /// 倍率
        /// </summary>
        public double Scale
        {
            get => scale;
            // Order matters: the document frame is resized first, then child views read that new
            // frame.
            set
            {
                this.scale = value;
                this.UpdateFrameSize();
                // サイズの変更
                UpdateViewSize();
            }
        }

        public CoreGraphics.CGSize CanvasSize => new CoreGraphics.CGSize(CanvasWidth, CanvasHeight);

        public double CanvasWidth { get; set; }

        public double CanvasHeight { get; set; }

        public CoreGraphics.CGSize ViewPortSize => new CoreGraphics.CGSize(ViewPortWidth, ViewPortHeight);

        public double ViewPortWidth { get; set; }

        public double ViewPortHeight { get; set; }

        /// <summary>
        /// Size in canvas units that the document must cover; with no manager or no objects it is
        /// just the viewport.
        /// </summary>
        CoreGraphics.CGSize ContentSize
        {
            get
            {
                // 最初空だったら、ビューポートの大きさを返す
                var manager = this.CanvasContainer?.Owner?.Owner?.LayerManager;
                if (manager == null)
                    return this.ViewPortSize;

                // All returns true on an empty sequence, so a manager with no layers also counts
                // as empty.
                bool empty = manager.Layers.Items.All((layer) => layer.Items.Count == 0);
                
                if (empty)
                    return this.ViewPortSize;

                // コンテンツがある場合
                double contentLeft = (CanvasWidth - ViewPortWidth) / 2;
                double contentTop = (CanvasHeight - ViewPortHeight) / 2;
                double contentRight = ViewPortWidth + contentLeft;
                double contentBottom = ViewPortHeight + contentTop;

                // The starting extent is the viewport centred in the canvas. Example: a canvas
                // 1000 wide with a viewport 600 wide gives left 200 and right 800.
                var contentRect = new Rect(contentLeft, contentTop, contentRight - contentLeft, contentBottom - contentTop);

                // 現在のレイヤーのオブジェクトを検索する
                foreach (var layer in manager.Layers.Items)
                {
                    if (layer.Items.Count > 0)
                    {
                        // contentRect is passed by ref so that each call can widen the same
                        // rectangle across layers.
                        AddContentRect(layer.Items.Items, ref contentRect);
                    }
                }
                // 左右に広げる
                double width = System.Math.Max(contentLeft - contentRect.Left, contentRect.Right - contentRight) * 2 + ViewPortWidth;
                // 上下に広げる
                double height = System.Math.Max(contentTop - contentRect.Top, contentRect.Bottom - contentBottom) * 2 + ViewPortHeight;

                // The larger overhang on either side is doubled, so the viewport stays centred.
                // Example: with viewport edges at 200 and 800 and content reaching 50 and 900, the
                // overhangs are 150 and 100, so the width is 150*2+600=900.
                return new CoreGraphics.CGSize(width, height);
            }
        }

        /// <summary>
        /// Half the stroke width is added so thick outlines still fit inside the extent.
        /// </summary>
        private static Rect Union(Rect size, Rect rect, double strokeThickness)
        {
            // Example: a stroke of 4 gives a margin of 2, so an item whose left edge is at 10
            // extends the extent to 8.
            double margin = strokeThickness / 2;
            var left = System.Math.Min(size.Left, rect.Left - margin);
            var top = System.Math.Min(size.Top, rect.Top - margin);
            var right = System.Math.Max(size.Right, rect.Right + margin);
            var bottom = System.Math.Max(size.Bottom, rect.Bottom + margin);
            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Filled by AddScaledView with no duplicate check, so a view added twice is scaled,
        /// resized and redrawn twice.
        /// </summary>
        private readonly List<IScalableView> ScaledViewList = new List<IScalableView>();

        public DoubleSize MatMargin { get; set; }

        /// <summary>
        /// 初期表示の原点座標を返す
        /// </summary>
        public DoublePoint Origin
        {
            get
            {
                // Without a scroll view there is no document frame to measure.
                if (scrollView == null)
                {
                    return new DoublePoint(0, 0);
                }

                var documentSize = this.DocumentView.Frame.Size;

                // The frame is in screen units; dividing by scale returns canvas units.
                var documentSizeSC = new CoreGraphics.CGSize(
                                        (double)documentSize.Width / scale,
                                        (double)documentSize.Height / scale);

                // Centres the canvas within the document. Example: document 1200 at scale 2 gives
                // 600; canvas 400 gives origin 100.
                return new DoublePoint(
                    ((double)documentSizeSC.Width - CanvasSize.Width) / 2,
                    ((double)documentSizeSC.Height - CanvasSize.Height) / 2);
            }
        }

        /// <summary>
        /// ビューポートの矩形情報
        /// </summary>
        public CoreGraphics.CGRect ViewPortRect
        {
            get
            {
                if (scrollView == null)
                {
                    return new CoreGraphics.CGRect();
                }
                var viewPortSize = this.ViewPortSize;
                var documentSize = this.DocumentView.Frame.Size;

                // Example: a document 1200 wide at scale 2 is 600 canvas units wide, so a viewport
                // 500 wide starts at x=50.
                return new CoreGraphics.CGRect(
                    ((double)documentSize.Width / scale - (double)viewPortSize.Width) / 2,
                    ((double)documentSize.Height / scale - (double)viewPortSize.Height) / 2,
                    (double)viewPortSize.Width,
                    (double)viewPortSize.Height);
            }
        }

        /// <summary>
        /// キャンバスの矩形情報
        /// 原点座標とキャンバスの幅・高さを返す
        /// </summary>
        public CoreGraphics.CGRect CanvasRect
        {
            get
            {
                if (scrollView == null)
                {
                    return new CoreGraphics.CGRect();
                }
                // Both parts are in canvas units, since Origin already divides the document frame
                // by scale.
                return new CoreGraphics.CGRect(
                    Origin.ToCGPoint(),
                    CanvasSize);
            }
        }

        AppKit.NSScrollView scrollView;
        /// <summary>
        /// Only stores the reference; nothing is resized until Scale is set or UpdateFrameSize and
        /// UpdateViewSize are called.
        /// </summary>
        public AppKit.NSScrollView ScrollView
        {
            set
            {
                this.scrollView = value;
            }
        }

        AppKit.NSView DocumentView => this.scrollView.DocumentView as AppKit.NSView;

        CoreGraphics.CGSize DocumentViewSize => DocumentView.Frame.Size;

        /// <summary>
        /// 表示倍率を考慮した、作業ビューサイズ情報を返す
        /// </summary>
        public CoreGraphics.CGSize DocumentViewSizeSC
        {
            get
            {
                var documentSize = this.DocumentViewSize;
                // Reads the same field through the Scale property, so the result matches the other
                // divisions by scale.
                return new CoreGraphics.CGSize((double)documentSize.Width / Scale, (double)documentSize.Height / Scale);
            }
        }

        /// <summary>
        /// LayerManager and CanvasManager are reached through this chain; a null anywhere makes
        /// ContentSize fall back to the viewport and makes UpdateFigure do nothing.
        /// </summary>
        public Canvas.MainViewWrapper CanvasContainer { get; internal set; }

        public void UpdateFrameSize()
        {
            if (scrollView == null)
                return;

            var contentSize = ContentSize;

            // This is the visible clip size in screen units, whereas ContentSize is in canvas
            // units and so is multiplied by scale. Example: content 800 wide at scale 1.5 needs
            // 1200, which beats a visible width of 1000.
            var visibleSize = scrollView.ContentSize;

            // The document never shrinks below the visible area, so a small drawing still fills
            // the scroll view.
            CoreGraphics.CGSize frameSize = new CoreGraphics.CGSize(
                System.Math.Max(visibleSize.Width, contentSize.Width * scale),
                System.Math.Max(visibleSize.Height, contentSize.Height * scale));

            // Sizes are compared with a 0.001 tolerance, so rounding noise does not cause an extra
            // resize.
            if (!((double)DocumentView.Frame.Width).IsEqual((double)frameSize.Width, 0.001) ||
                !((double)DocumentView.Frame.Height).IsEqual((double)frameSize.Height, 0.001))
            {
                // Setting the frame here is what the later UpdateViewSize reads back to size the
                // child views.
                DocumentView.SetFrameSize(frameSize);
            }
        }

        public void UpdateFigure()
        {
            // Each item is cast to SCUIElement, so every canvas item is expected to be one.
            var figureViews = this.CanvasContainer?.Owner?.Owner?.CanvasManager?.Items;
            if (figureViews == null)
                return;

            foreach (var figure in figureViews)
            {
                (figure as ScanCanvas.SCUIElements.SCUIElement).UpdateFigureView();
            }
        }

        public void UpdateViewSize()
        {
            if (scrollView == null)
                return;

            var size = DocumentView.Frame.Size;
            // Child views get the document size in canvas units, and the scale is applied first.
            var bounds = new CoreGraphics.CGSize(
                            (double)size.Width / scale,
                            (double)size.Height / scale);

            foreach (var view in ScaledViewList)
            {
                // The scale is set before the size, so each view already has the new scale when it
                // is resized.
                view.Scale = scale;
                view.SetFrameSize(bounds);
            }
            
            // Figures are refreshed only after every scaled view has its new size.
            UpdateFigure();
        }

        /// <summary>
        /// ビューの再描画を要求する
        /// </summary>
        public void UpdateViewDisplay()
        {
            // Each registered view is cast to NSView, so only the redraw flag is set here; no
            // sizes are recomputed.
            foreach (var view in ScaledViewList)
            {
                (view as AppKit.NSView).NeedsDisplay = true;
            }
        }

        public void AddScaledView(IScalableView view)
        {
            ScaledViewList.Add(view);
        }

        public static DoublePoint GetOrigin(ICanvasManager canvasManager)
        {
            if (canvasManager == null)
            {
                return new DoublePoint(0, 0);
            }

            // Returns the canvas view position, or the zero point when no manager is given.
            return canvasManager.CanvasView.Pos;
        }

        public static ViewSize Get(ICanvasManager manager)
        {
            // Unlike GetOrigin, this does not check for a null manager and expects the canvas view
            // to be inside an SCLMainView.
            return manager.CanvasView.GetContainer<SCLMainView>().ViewSize;
        }
    }
}
