/*
 * Draws the canvas background layer: a PDF image of the mat, the canvas border, a filled canvas
 * area with an optional dotted grid and area outline, caller-supplied background images, the ink
 * canvas and the align mark. DrawRect is the entry point; it takes the mat rectangle from MatRect
 * and the canvas origin and size from ViewSize, then calls DrawPDF, DrawBorder, DrawBacks and
 * DrawAlignMark in that order, so later layers paint over earlier ones. CreatePDFDocument supplies
 * the manager; until then CanvasBack is null and DrawRect returns at once. The PDF image is built
 * on the first draw and reused until CreatePDFDocument discards it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using PdfKit;

namespace ScanCanvas.Canvas
{
    public partial class SCLBackView : SCLFlippedView
    {
        /// <summary>
        /// Both widths are multipliers of CanvasBack.StrokeThickness inside DrawGeometry; with a
        /// thickness of 2 the grid is stroked 0.8 wide and the area outline 1.6 wide.
        /// </summary>
        public const float GRID_WIDTH = 0.4f;
        public const float AREA_WIDTH = 0.8f;
        #region SCLPDFView
        /// <summary>
        /// Null until CreatePDFDocument runs; CanvasBack and every visibility flag and colour used
        /// in drawing are read through it.
        /// </summary>
        private ScanCanvas.ICanvasManager    CanvasManager;
        private PdfDocument PDFDocument;
        /// <summary>
        /// Cached rendering of PDFDocument; null means DrawPDF rebuilds it on the next draw.
        /// </summary>
        private NSImage PDFImage;

        /// <summary>
        /// The frame-change observer only marks the view for redraw, and the align mark view is
        /// created here so DrawAlignMark can fill its image later.
        /// </summary>
        public SCLBackView(ViewSize viewSize)
        {
            ViewSize = viewSize;

            //サイズ変更イベントの設定
            NSNotificationCenter.DefaultCenter.AddObserver(
                NSView.FrameChangedNotification, OnSizeChanged);

            AlignMark = new SCLAlignMarkView(this);
        }

        public ViewSize ViewSize { get; }

        /// <summary>
        /// Clearing PDFImage forces the next DrawPDF to render the new document; a missing or empty
        /// filename leaves PDFDocument null, and the mat is then drawn from an empty image.
        /// </summary>
        public void CreatePDFDocument(string filename, ScanCanvas.ICanvasManager canvasManager)
        {
            CanvasManager = canvasManager;
            PDFImage = null;
            PDFDocument = CreatePDFDocument(filename);
        }

        /// <summary>
        /// Gives null both for a null or empty name and for a path with no file behind it, so
        /// callers only need one check.
        /// </summary>
        private PdfDocument CreatePDFDocument(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }

            //PDFファイルからPDFDocumentモデルを生成する
            var url = NSUrl.CreateFileUrl(filename, null);
            if (!System.IO.File.Exists(url.Path))
            {
                return null;
            }

            return new PdfDocument(url);
        }

        /// <summary>
        /// Flipped so the page draws top-down like this view; with a null document the image gets
        /// no representation and nothing appears when it is drawn.
        /// </summary>
        private NSImage CreatePDFImage(PdfDocument doc)
        {
            var image = new NSImage { Flipped = true };

            if (doc != null)
            {
                var rep = new NSPdfImageRep(doc.GetDataRepresentation());
                image.AddRepresentation(rep);
            }

            return image;
        }
        #endregion

        protected override void OnSizeChanged(NSNotification notification)
        {
            NeedsDisplay = true;
        }

        /// <summary>
        /// Cropped from every edge of the PDF image before it is fitted, in the image's own units.
        /// </summary>
        const int marginWidthOfPDF = 1; // mm

        /// <summary>
        /// Refreshed on every DrawRect from ViewSize.GetOrigin.
        /// </summary>
        public ScanCanvas.Structures.DoublePoint Origin { get; private set; }
        public ScanCanvas.Structures.DoubleSize MatMargin
        {
            get { return ViewSize.MatMargin; }
            set { ViewSize.MatMargin = value; }
        }

        public CanvasBack CanvasBack
        {
            get { return CanvasManager?.CanvasBack as CanvasBack; }
        }

        /// <summary>
        /// Fits the cropped page into the mat rectangle, keeping its aspect ratio and centring it.
        /// A wide page (cw 300, ch 100) in a 200×100 rectangle keeps width 200 and gets height
        /// 200·100/300 ≈ 66.7, so y moves down by ≈16.7; a tall page (cw 100, ch 300) with vh 150
        /// keeps height 150 and gets width 50.
        /// </summary>
        private void DrawPDF(CanvasSizeInfo info, ScanCanvas.Structures.DoublePoint vo, double vw, double vh)
        {
            if (PDFImage == null)
            {
                PDFImage = CreatePDFImage(PDFDocument);
            }
            var size = PDFImage.Size;

            nfloat cw = size.Width - marginWidthOfPDF * 2;
            nfloat ch = size.Height - marginWidthOfPDF * 2;
            CGRect r = new CGRect(marginWidthOfPDF, marginWidthOfPDF, cw, ch);

            double imageWidth = vw;
            double imageHeight = vh;

            if (cw > ch)
            {
                imageHeight = vw * ch / cw;
            }
            else
            {
                imageWidth = vh * cw / ch;
            }

            double x = vo.X + (vw - imageWidth) / 2;
            double y = vo.Y + (vh - imageHeight) / 2;

            var origin = new ScanCanvas.Structures.DoublePoint(x, y);

            // The area is recalculated on every draw, before the origin comparison below.
            CanvasBack?.CalcArea();

            // OldOrigin starts at (0,0); when the fitted origin moves by more than 0.001 in either
            // axis, the ruler unit is re-applied so the rulers follow the new origin.
            if (!ScanCanvas.Util.IsEqual(origin.X, OldOrigin.X, 0.001) || !ScanCanvas.Util.IsEqual(origin.Y, OldOrigin.Y, 0.001))
            {
                OldOrigin = origin;
                CanvasBack?.ScrollViewer?.ChangeUnit(CanvasBack.RulerUnit);
            }
            // Copy replaces the pixels under the page rather than blending with them.
            if (CanvasManager.MatVisible && MatTypeIsVisible(info))
            {
                PDFImage?.DrawInRect(
                    new CGRect(x, y, imageWidth, imageHeight), r,
                    NSCompositingOperation.Copy, 1.0f
                );
            }
        }
        #region 
        /// <summary>
        /// Wraps a single segment collection in a one-figure geometry so both overloads share one
        /// stroking path.
        /// </summary>
        private void DrawGeometry(long color, ScanCanvas.Figure.PathSegmentCollection geometry, double lineWidth, ScanCanvas.CanvasBackLineType lineType)
        {
            DrawGeometry(color, new ScanCanvas.Geometry.PathGeometry(new[] { geometry }), lineWidth, lineType);
        }

        /// <summary>
        /// The colour is set on the current graphics context for both stroke and fill; the dot
        /// pattern uses one dash value of 2×StrokeThickness, so dashes and gaps are equal, and the
        /// line width is the given multiplier times StrokeThickness.
        /// </summary>
        internal void DrawGeometry(long color, ScanCanvas.Geometry.PathGeometry geometry, double lineWidth, ScanCanvas.CanvasBackLineType lineType)
        {
            if (geometry == null)
            {
                return;
            }
            Util.ToNSColor(color).Set();
            var nativeFigure = Util.ToNativePathGeometry(geometry);
            if (lineType == ScanCanvas.CanvasBackLineType.Dot)
            {
                nativeFigure.SetLineDash(new nfloat[] { (nfloat)(2 * CanvasBack.StrokeThickness) }, 0);
            }
            nativeFigure.LineWidth = (nfloat)(lineWidth * CanvasBack.StrokeThickness);
            nativeFigure.Stroke();
        }
        #endregion

        /// <summary>
        /// Outlines the canvas rectangle only when the manager's border is visible; unlike
        /// DrawGeometry, its dash pattern is a fixed 2-on, 2-off and does not scale with
        /// StrokeThickness.
        /// </summary>
        private void DrawBorder(
            ScanCanvas.Structures.DoublePoint vo, double vw, double vh
        )
        {
            if (!CanvasManager.BorderVisible)
            {
                return;
            }

            Util.ToNSColor(CanvasManager.BorderColor).SetStroke();
            NSColor.Clear.SetFill();
            var area = NSBezierPath.FromRect(new CGRect(vo.X, vo.Y, vw, vh));
            area.LineWidth = (nfloat)CanvasBack.StrokeThickness;

            if (CanvasManager.BorderType == ScanCanvas.CanvasBackLineType.Dot)
            {
                area.SetLineDash(new nfloat[] { 2.0f, 2.0f }, 0f);
            }
            area.Stroke();
        }
        NSImage GridImage;

        /// <summary>
        /// Layers are painted in order: background fill, grid, area outline, background images,
        /// GridImage, then the ink canvas, so each covers the ones before it.
        /// </summary>
        private void DrawBacks(
            CanvasSizeInfo info, ScanCanvas.Structures.DoublePoint vo, double vw, double vh
        )
        {
            GridImage = new NSImage(new CGSize(vw, vh));

            ScanCanvas.Util.ToNSColor(CanvasBack.Color).SetFill();
            NSGraphics.RectFill(ScanCanvas.Util.ToCGRect(
                new ScanCanvas.Structures.Rect(vo.X, vo.Y, vw, vh)
            ));

            // まずグリッドを描く

            if (CanvasManager.GridVisible)
            {
                double step = CanvasBack.GridSize;
                // The grid spans the mat size while the mat is shown, otherwise the full size.
                // With sv.H 100 and step 30, Range(1, 3) gives horizontal lines at 30, 60 and 90;
                // no line is made at 0 or at the edge.
                var sv = CanvasBack.MatVisible ? CanvasBack.GetMatSize(info.Type) : info.AllSizeSC;

                List<ScanCanvas.Figure.Line> gridLines = new List<ScanCanvas.Figure.Line>();
                //横線を作成する
                gridLines.AddRange(Enumerable.Select(
                    Enumerable.Range(1, (int)(sv.H / step)),
                    y => new ScanCanvas.Figure.Line(0, y * step, sv.W, y * step)
                ));
                //縦線を作成する
                gridLines.AddRange(Enumerable.Select(
                    Enumerable.Range(1, (int)(sv.W / step)),
                    x => new ScanCanvas.Figure.Line(x * step, 0, x * step, sv.H)
                ));
                // Each grid line becomes its own open figure, so no segment joins one line to the
                // next.
                var gridGeometry = new ScanCanvas.Geometry.PathGeometry(gridLines.Select(line => new ScanCanvas.Geometry.PathFigure(new ScanCanvas.Figure.Line[] { line }, false)));
                // The grid is built in canvas-relative coordinates and moved to the canvas origin
                // here.
                gridGeometry.Transform = new ScanCanvas.Geometry.MatrixTransform(ScanCanvas.Geometry.Matrix.Translate(vo.X, vo.Y));
                DrawGeometry(CanvasBack.GridColor, gridGeometry, GRID_WIDTH, ScanCanvas.CanvasBackLineType.Dot);
            }
            if (CanvasManager.BorderVisible)
            {
                // The area outline uses the manager's back colour and the border's line type.
                DrawGeometry(CanvasManager.BackColor, ScanCanvas.Figure.PathSegmentCollection.FromRect(CanvasManager.CanvasArea, false), AREA_WIDTH, CanvasManager.BorderType);
            }
            // Images are drawn in the order SetBack added them, so later ones cover earlier ones.
            foreach (var back in BackImages)
            {
                back.Draw(vo);
            }
            GridImage.Draw(new CGRect(vo.X, vo.Y, vw, vh));
            CanvasBack?.DrawInkCanvas(vo);
        }

        internal SCLAlignMarkView AlignMark;
        /// <summary>
        /// The bundled AlignMark.pdf is loaded only while the mark has no image; if the resource is
        /// absent the image stays null and loading is tried again on each draw.
        /// </summary>
        private void DrawAlignMark()
        {
            if (AlignMark.AlignMarkImage == null)
            {
                var doc = CreatePDFDocument(NSBundle.MainBundle.PathForResource("AlignMark", "pdf"));
                if (doc != null)
                {
                    AlignMark.AlignMarkImage = CreatePDFImage(doc);
                }
            }
            AlignMark.NeedsDisplay = true;
        }

        private List<BackImage> BackImages = new List<BackImage>();

        /// <summary>
        /// The returned Id is the key that ClearBack(int) matches against.
        /// </summary>
        public int SetBack(NSImage image, double left, double top, double width, double height)
        {
            var back = new BackImage(image, left, top, width, height);
            BackImages.Add(back);
            NeedsDisplay = true;
            return back.Id;
        }

        public void ClearBack()
        {
            BackImages.Clear();
        }

        /// <summary>
        /// Removes the first image with that Id; the break is needed because removing from a list
        /// while a foreach is still running over it throws on the next step. An unknown Id removes
        /// nothing but still requests a redraw.
        /// </summary>
        public void ClearBack(int id)
        {
            foreach (var back in BackImages)
            {
                if (back.Id == id)
                {
                    BackImages.Remove(back);
                    break;
                }
            }
            NeedsDisplay = true;
        }

        /// <summary>
        /// The mat rectangle is centred on ViewSize.Origin and grown by half the margin on each
        /// side. With origin (50,40), margin (10,6) and a 200×100 mat, it is x 45, y 37, size
        /// 210×106.
        /// </summary>
        public ScanCanvas.Structures.Rect MatRect
        {
            get
            {
                var o = ViewSize.Origin;
                double x = o.X - MatMargin.W / 2;
                double y = o.Y - MatMargin.H / 2;
                var sizeInfo = CanvasBack.CurrentSizeInfo;
                var size = CanvasBack.GetMatSize(sizeInfo.Type);
                return new ScanCanvas.Structures.Rect(x, y, size.W + MatMargin.W, size.H + MatMargin.H);
            }
        }

        /// <summary>
        /// The last fitted PDF origin; DrawPDF compares against it to decide whether the rulers
        /// need updating.
        /// </summary>
        ScanCanvas.Structures.DoublePoint OldOrigin;
        /// <summary>
        /// The mat image is fitted to the mat rectangle, while the border and backs use the canvas
        /// origin and size from ViewSize; the ink canvas is updated after all layers are drawn.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            if (CanvasBack == null) return;

            var canvasSizeInfo = CanvasBack.CurrentSizeInfo;

            //ビューの実サイズ
            var matRect = MatRect;
            var tl = matRect.TopLeft;
            double vw = matRect.Width;
            double vh = matRect.Height;

            var vo = ViewSize.GetOrigin(CanvasManager);
            var cw = ViewSize.CanvasWidth;
            var ch = ViewSize.CanvasHeight;
            Origin = vo;
            DrawPDF(canvasSizeInfo, tl, vw, vh);

            DrawBorder(vo, cw, ch);
            DrawBacks(canvasSizeInfo, vo, cw, ch);

            DrawAlignMark();

            CanvasBack.UpdateInkCanvas();
        }
    }
}
