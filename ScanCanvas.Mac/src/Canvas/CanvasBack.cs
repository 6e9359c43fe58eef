/*
 * Manages the canvas background layer: the mat type and its size information, the overall canvas
 * size and margins, the work area, ruler settings, background images and an ink canvas. Init must
 * run first, because it creates the mat helper that AddMat and the layout code call.
 * CreateBackFactors(type, freeSize) records the type and its size info and then runs the layout
 * pass. The layout pass grows the canvas to take in every object, works out the margins and areas,
 * asks for a redraw and rebuilds the ruler. Grid size, grid color and stroke thickness setters
 * rerun that layout pass, while the visibility and border setters only mark the back view for
 * redraw.
 */
using System;
using AppKit;
using CoreAnimation;
using Foundation;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.ImageTrace;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    using Size = DoubleSize;
    using SizeF = DoubleSize;
    using Point = DoublePoint;
    using PointF = DoublePoint;
    using RectangleF = Rect;
    using Rectangle = Rect;

    public class CanvasBack : PanelWrapper, ICanvasBack
    {
        #region - private -

        /// <summary>
        /// Null until CreateInkCanvas runs, and replaced on each later call. Every ink method below
        /// uses a null-conditional call, so each one does nothing while this is null.
        /// </summary>
        public InkCanvas InkCanvas { get; private set; }

        #endregion


        #region ScrollViewer

        /// <summary>
        /// Resolved from the owner's scroll view on every access. The ruler properties below read
        /// and write straight through to it and keep no copy here.
        /// </summary>
        public ScrollViewerForCanvas ScrollViewer => ((IViewWrapper)Owner.ScrollView).GetContainer<ScrollViewerForCanvas>();
        public bool RulerVisible {
            get => ScrollViewer.RulerVisible;
            set => ScrollViewer.RulerVisible = value;
        }

        public UnitConverter.Unit RulerUnit {
            get => ScrollViewer.RulerUnit;
            set => ScrollViewer.RulerUnit = value;
        }

        public RulerIndicaterPosition RulerIndicaterPositionForVertical {
            get => ScrollViewer.RulerIndicaterPositionForVertical;
            set => ScrollViewer.RulerIndicaterPositionForVertical = value;
        }

        public int RulerScale {
            get => ScrollViewer.RulerScale;
            set => ScrollViewer.RulerScale = value;
        }
        #endregion


        #region - Area -

        /// <summary>
        /// Both work-area rectangles are set only by CalcArea: this one offset by the view origin,
        /// the next one relative to the canvas origin.
        /// </summary>
        public Rect WorkArea { get; private set; }
        public Rect WorkAreaFromCanvasOrigin { get; private set; }

        public Rect CanvasArea { get; private set; }

        /// <summary>
        /// Extra space added on each side of the mat so that objects lying outside it stay on the
        /// canvas; computed in CreateBackFactors.
        /// </summary>
        protected DoublePoint CanvasMargin { get; private set; }

        /// <summary>
        /// Stays null until SetCurrentSizeInfo runs, and CreateBackFactors uses that null to skip
        /// layout; the public getter substitutes CanvasSizeInfo.None instead.
        /// </summary>
        private CanvasSizeInfo mCurrentSizeInfo;
        public CanvasSizeInfo CurrentSizeInfo {
            get => mCurrentSizeInfo ?? CanvasSizeInfo.None;
        }
        #endregion - Area -

        /// <summary>
        /// Offset between this layer's position and the canvas view, less the mat margins when the
        /// manager is a mat manager; set in CreateBackFactors.
        /// </summary>
        public DoubleSize Margin { get; set; }

        #region - Wrapped - 

        /// <summary>
        /// Created in Init; AddMat, CreateBackFactors, GetMatBackSize and ContainsMatConfig all
        /// dereference it, so Init must come first.
        /// </summary>
        private CanvasMat mMat;

        #endregion - Wrapped - 

        #region - Draw -

        #endregion - Draw -

        #region  Draw Factors


        public Point TopLeft => Point.Empty();

        public Point OriginOfPixel => Point.Empty();

        /// <summary>
        /// Origin of the scaled view for the current owner, taken from ViewSize on each access.
        /// </summary>
        public Point DistanceFromOrigin => ViewSize.GetOrigin( Owner);

        public PathSegmentCollection WorkAreaGeometry => Owner.WorkAreaGeometry;

        #region - Context Menu -
        /// <summary>
        /// Initialises the given canvas wrapper on the back view's align-mark view, so the
        /// container must be an SCLBackView.
        /// </summary>
        public void SetCanvasAlignMark( IShapeOperatorCanvas canvas)
        {
            var AlignMark = (Container as SCLBackView).AlignMark;
            ((IPanelWrapper)canvas).Init( AlignMark);
        }
        #endregion 

        #endregion 

        public void AddMat( CanvasMatType type, string filename, string resourceName)
        {
            mMat.AddMat( type, filename, resourceName);
        }

        /// <summary>
        /// Same as the shorter overload, but with explicit margins in the given unit and a relative
        /// URI kind for the file.
        /// </summary>
        public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit)
        {
            mMat.AddMat(type, filename, resourceName, marginX, marginY, unit, UriKind.Relative);
        }

        public void ChangedForRuler()
        {
        }

        public void ClearImage()
        {
            (Container as SCLBackView)?.ClearBack();
        }

        /// <summary>
        /// Entry point that sets Type and the size info and then lays out. The parameterless
        /// overload relies on that size info and returns early without it.
        /// </summary>
        public void CreateBackFactors(CanvasMatType type, DoubleSize freeSize)
        {
            Type = type;
            SetCurrentSizeInfo(type, freeSize);
            CreateBackFactors();
        }

        /// <summary>
        /// Picks the size-info factory for the mat type. Free, tiling and image-trace mats take the
        /// whole free size, while the two roll-feeder types take only one dimension.
        /// </summary>
        private void SetCurrentSizeInfo( CanvasMatType type, DoubleSize freeSize)
        {
            switch (type)
            {
                case CanvasMatType.F1:
                    mCurrentSizeInfo = CanvasSizeInfo.GetFreeInfo(freeSize);
                    break;
                case CanvasMatType.Tiling1:
                    mCurrentSizeInfo = CanvasSizeInfo.GetTilingInfo(freeSize);
                    break;
                case CanvasMatType.TraceImageMat:
                    mCurrentSizeInfo = CanvasSizeInfo.GetImageTraceMatInfo(freeSize);
                    break;
                case CanvasMatType.RollFeederP:
                    // Portrait roll feeder uses only the height of freeSize; the landscape case
                    // below uses only the width.
                    mCurrentSizeInfo = CanvasSizeInfo.GetRollFeederPInfo(freeSize.H);
                    break;
                case CanvasMatType.RollFeederL:
                    mCurrentSizeInfo = CanvasSizeInfo.GetRollFeederLInfo(freeSize.W);
                    break;

                default:
                    // Every other type is resolved by type together with the free size.
                    mCurrentSizeInfo = CanvasSizeInfo.GetInfo(type, freeSize);
                    break;
            }
        }

        /// <summary>
        /// Converts a millimetre value to SC units; the size-info values and the 16.0 spare margin
        /// below are in millimetres.
        /// </summary>
        private static double ToSC(double value)
        {
            return UnitConverter.ToSC(value, UnitConverter.Unit.MM);
        }

#region - Draw - 

        #endregion - Draw - 

        #region - visibles - 

        private bool mGridVisible = true;

        #endregion - visibles - 

        #region - temporary data - 

        private bool mRegistered = false;
        /// <summary>
        /// Called for each Canvas_ScaleChanged message once CreateBackFactors has registered it, so
        /// that the ruler follows the zoom.
        /// </summary>
        private void CanvasMessageScaledChangedReceiver(SCMessageBase msg)
        {
            CreateRuler();
        }

        /// <summary>
        /// Points the scroll viewer's ruler at this back layer and reapplies the current ruler
        /// unit.
        /// </summary>
        private void CreateRuler()
        {
            var ruler = ScrollViewer;
            ruler.SetCanvasBack( this);
            ruler.ChangeUnit( RulerUnit);
        }

        /// <summary>
        /// Layout pass. It starts from the mat bounds (0,0)-(w,h) and widens them to the rotated
        /// bounds of every object. Each axis that overflows gets a margin equal to its larger
        /// overhang plus a 16 mm spare, and the margin is added on both sides. For example, with w
        /// = 100, objects from x = -10 to 105 and the spare s, the margin is max(10, 5) + s = 10 +
        /// s, so Width = 100 + 2 * (10 + s).
        /// </summary>
        public void CreateBackFactors()
        {
            if (mCurrentSizeInfo == null)
            {
                return;
            }
            // Subscribes to scale changes only once, however often this runs; each such message
            // rebuilds the ruler.
            if (!mRegistered)
            {
                Owner.Owner.MessageCenter.AddReceiver(CanvasMessageScaledChangedReceiver, new[] { (int)SCMessageType.Canvas_ScaleChanged });
                mRegistered = true;
            }

            // The mat is rebuilt for the current type before any sizes are taken from the size
            // info.
            mMat.CreateMat(Type);

            // AllWidth and AllHeight are in millimetres and are converted to SC units so that they
            // compare with object bounds.
            var w = ToSC(mCurrentSizeInfo.AllWidth);
            var h = ToSC(mCurrentSizeInfo.AllHeight);

            var x1 = 0.0;
            var y1 = 0.0;
            var x2 = w;
            var y2 = h;
            var subWidth = ToSC(16.0);
            var subHeight = subWidth;

            // Each object's rotated bounds can only push x1 and y1 below zero or x2 and y2 past
            // the mat, so the box never shrinks below the mat.
            Owner.Owner.GetAllObjects((obj) =>
            {
                var r = obj.ObjFrame.RotatedBounds.Rect;

                if (r.Left < x1)
                {
                    x1 = r.Left;
                }

                if (r.Top < y1)
                {
                    y1 = r.Top;
                }

                if (r.Right > x2)
                {
                    x2 = r.Right;
                }

                if (r.Bottom > y2)
                {
                    y2 = r.Bottom;
                }
            });

            // When nothing overflows an axis, its spare is dropped; with x1 = 0 and x2 = w the
            // margin becomes max(0, 0) + 0 = 0.
            if (x1 >= 0.0 && x2 <= w)
            {
                subWidth = 0.0;
            }

            if (y1 >= 0.0 && y2 <= h)
            {
                subHeight = 0.0;
            }

            CanvasMargin = new Point((Math.Max(Math.Abs(x1), x2 - w)) + subWidth,
                                     Math.Max(Math.Abs(y1), y2 - h) + subHeight);

            // The total layer size is the mat plus the margin on both sides.
            Width = w + CanvasMargin.X * 2.0;
            Height = h + CanvasMargin.Y * 2.0;
            Update();

            var pos = Pos;
            // Distance from this layer's position to the canvas view's position, which Margin then
            // holds.
            var adjustWidth = -pos.X + Owner.CanvasView.X;
            var adjustHeight = -pos.Y + Owner.CanvasView.Y;

            // Mat managers also subtract the mat's left and top margins (millimetres converted to
            // SC).
            if (Owner.Owner.IsMatManager)
            {
                adjustWidth -= ToSC(mCurrentSizeInfo.MarginLeft);
                adjustHeight -= ToSC(mCurrentSizeInfo.MarginTop);
            }

            Margin = new Size(adjustWidth, adjustHeight);
            // The areas are recalculated from the new sizes before the redraw and the ruler
            // rebuild.
            CalcArea();
            var backView = Container as SCLBackView;
            if (backView != null)
            {
                backView.NeedsDisplay = true;
            }

            CreateRuler();
        }

        /// <summary>
        /// Requires the container to be an SCLBackView and the size info to be set. CanvasArea is
        /// the scaled view's canvas rectangle at its origin, and the work area is the size info's
        /// width and height offset by its left and top margins, all converted from millimetres.
        /// </summary>
        public void CalcArea()
        {
            var container = Container as SCLBackView;
            var ori = container.ViewSize.Origin;

            CanvasArea = new Rectangle(ori.X, ori.Y, container.ViewSize.CanvasWidth, container.ViewSize.CanvasHeight);

            WorkAreaFromCanvasOrigin = new Rectangle(UnitConverter.MMToSC(mCurrentSizeInfo.MarginLeft),
                                UnitConverter.MMToSC(mCurrentSizeInfo.MarginTop),
                                UnitConverter.MMToSC(mCurrentSizeInfo.Width),
                                UnitConverter.MMToSC(mCurrentSizeInfo.Height));

            WorkArea = new Rectangle(ori.X + UnitConverter.MMToSC(mCurrentSizeInfo.MarginLeft),
                                ori.Y + UnitConverter.MMToSC(mCurrentSizeInfo.MarginTop),
                                UnitConverter.MMToSC(mCurrentSizeInfo.Width),
                                UnitConverter.MMToSC(mCurrentSizeInfo.Height));
        }

        #endregion - temporary data - 

        #region DrawFactors

        public event SCMouseEventHandler InkCanvasMouseLeftButtonUp;

        #endregion

#region - static -

        #endregion - static - 

#region - Wrapped Methods - 

        /// <summary>
        /// Back size comes from the mat helper, while GetMatSize below comes from CanvasSizeInfo;
        /// both are given this layer.
        /// </summary>
        public DoubleSize GetMatBackSize(CanvasMatType type)
        {
            return mMat.GetMatBackSize(type, this);
        }

        public DoubleSize GetMatSize(CanvasMatType type)
        {
            return CanvasSizeInfo.GetMatSize(type, this);
        }

        public bool ContainsMatConfig(CanvasMatType type)
        {
            return mMat.ContainsMatConfig(type);
        }

        /// <summary>
        /// True only when the type, mapped through CanvasSizeInfo.GetMatType, is Custom or Tiling.
        /// </summary>
        public bool MatEnabled
        {
            get
            {
                var type = CanvasSizeInfo.GetMatType(Type, this);
                return (type == CanvasMatType.Custom || 
                        type == CanvasMatType.Tiling);
            }
        }
        #endregion 

        /// <summary>
        /// Changing this, or any of the border and visibility flags below, only marks the container
        /// for redraw and never reruns the layout.
        /// </summary>
        public bool GridVisible {
            get => mGridVisible;

            set {
                if (mGridVisible != value)
                {
                    mGridVisible = value;
                    Container.NeedsDisplay = true;
                }
            }
        }

        private bool matVisible = true;

        public bool MatVisible
        {
            get => matVisible;

            set
            {
                if (matVisible != value)
                {
                    matVisible = value;
                    Container.NeedsDisplay = true;
                }
            }
        }

        private bool cutAreaVisible = true;
        public bool CutAreaVisible
        {
            get => cutAreaVisible;

            set
            {
                if (cutAreaVisible != value)
                {
                    cutAreaVisible = value;
                    Container.NeedsDisplay = true;
                }
            }
        }

        /// <summary>
        /// Setting a value, including null, always reruns the layout, even if the value has not
        /// changed.
        /// </summary>
        private double? customStrokeThickness = null;
        public double? CustomStrokeThickness
        {
            set
            {
                customStrokeThickness = value;
                CreateBackFactors();
            }
        }
        /// <summary>
        /// Falls back to one screen pixel from the owner when no custom thickness is set.
        /// </summary>
        public double StrokeThickness => customStrokeThickness ?? Owner.OnePixel;

        private bool alignMarkVisible = false;
        public bool AlignMarkVisible
        {
            get => alignMarkVisible;

            set
            {
                if (alignMarkVisible != value)
                {
                    alignMarkVisible = value;
                    Container.NeedsDisplay = true;
                }
            }
        }

        /// <summary>
        /// Roll-feeder mats never show the align mark, whatever AlignMarkVisible holds.
        /// </summary>
        public bool AlignMarkActuallyVisible
        {
            get
            {
                return AlignMarkVisible &&
                    Type != CanvasMatType.RollFeederL &&
                    Type != CanvasMatType.RollFeederP;
            }
        }

        /// <summary>
        /// A changed color reruns the whole layout pass rather than only a redraw.
        /// </summary>
        private long mGridColor = 0xFFBBBBBB;
        public long GridColor {
            get => mGridColor;
            set
            {
                if (mGridColor != value)
                {
                    mGridColor = value;
                    CreateBackFactors();
                }
            }
        }

        /// <summary>
        /// Changes within 0.001 of the current size are ignored, which avoids a layout pass for
        /// rounding noise.
        /// </summary>
        private double mGridSize = 1000.0;
        public double GridSize {
            get => mGridSize;

            set {
                if (Util.IsEqual(mGridSize, value, 0.001))
                {
                    return;
                }
                mGridSize = value;
                CreateBackFactors();
            }
        }

        public UnitConverter.Unit GridSizeUnit { get; set; }


        private bool mBorderVisible;
        public bool BorderVisible {
            get => mBorderVisible;

            set {
                if (mBorderVisible != value)
                {
                    mBorderVisible = value;
                    Container.NeedsDisplay = true;
                }
            }
        }
        private long mBorderColor;
        public long BorderColor {
            get => mBorderColor;

            set {
                if (mBorderColor != value)
                {
                    mBorderColor = value;
                    Container.NeedsDisplay = true;
                }
            }
        }
        private CanvasBackLineType mBorderType;
        public CanvasBackLineType BorderType {
            get => mBorderType;
            set {
                if (mBorderType != value)
                {
                    mBorderType = value;
                    Container.NeedsDisplay = true;
                }
            }
        }

        public long BackColor { get; set; }
        public CanvasBackLineType GridType { get; set; }

        public CanvasMatType Type { get; set; }
        public bool IsGridSnap { get; set; }

        /// <summary>
        /// Converts from the given unit to SC units, and the GridSize setter then decides whether
        /// to lay out again.
        /// </summary>
        public void SetGridSize(double size, UnitConverter.Unit unit)
        {
            GridSize = UnitConverter.ToSC(size, unit);
        }
        
        public void SetRulerUnit( UnitConverter.Unit unit)
        {
            RulerUnit = unit;
        }

        /// <summary>
        /// Returns a fixed 16.0 whatever needSC is.
        /// </summary>
        public double GetRulerSize(bool needSC)
        {
            return 16.0;
        }

        /// <summary>
        /// Reads the vertical ruler's width and the horizontal ruler's height from their frames,
        /// converted from pixels to SC when needSC is set. The result is zero when the ruler is
        /// hidden, unless force is set.
        /// </summary>
        public DoubleSize GetRulerSize( bool needSC, bool force)
        {
            if (RulerVisible || force)
            {
                var w = ScrollViewer.VerticalRulerView.Frame.Width;
                var h = ScrollViewer.HorizontalRulerView.Frame.Height;
                if (needSC)
                {
                    return new DoubleSize(UnitConverter.PixelToSC(w), UnitConverter.PixelToSC(h));
                }
                else
                {
                    return new DoubleSize(w, h);
                }
            }
            else
            {
                return new DoubleSize(0.0, 0.0);
            }

        }

        public CanvasBack( SCLBackView canvas) : base( canvas)
        {
            ;
        }

        public CanvasBack()
        {
        }

        /// <summary>
        /// Must run before any mat call, because it creates the mat helper bound to this layer.
        /// </summary>
        public void Init()
        {
            mMat = new CanvasMat(this);
        }

        #region - ICanvasBack support -
        // Imageを取り扱う。
        public int DrawImage(IBackgroundImage backgroundImage, double left, double top, double width, double height)
        {
            // The image is decoded from the raw bytes before the container check. The result is -1
            // when the container is not a back view, and otherwise whatever SetBack returns.
            var img = new NSImage( NSData.FromArray( backgroundImage.Source));

            if (! (Container is SCLBackView back))
            {
                return -1;
            }
            // The image offset is kept so that UpdateInkCanvas can place the ink canvas at the
            // same spot relative to the view origin.
            mImageX = left;
            mImageY = top;
            return back.SetBack( img, left, top, width, height);
        }
        private double mImageX;
        private double mImageY;

        /// <summary>
        /// Moves the ink canvas to the view origin plus the last image offset from DrawImage, which
        /// is (0,0) if no image was drawn.
        /// </summary>
        public void UpdateInkCanvas()
        {
            var vo = ViewSize.GetOrigin( Owner);
            InkCanvas?.Update(vo.X + mImageX, vo.Y + mImageY);
        }

        public void ClearImage( int id)
        {
            (Container as SCLBackView)?.ClearBack(id);
        }

        protected override bool NeedEvent()
        {
            return false;
        }

        public void DrawInkCanvas( Point vo)
        {
            InkCanvas?.Draw(vo.X, vo.Y);
        }

        public void ClearInkCanvas()
        {
            InkCanvas?.Clear();
        }

        /// <summary>
        /// Returns null when no ink canvas exists.
        /// </summary>
        public byte[] GetDrawData( int Width, int Height, float Xdpi, float Ydpi)
        {
            return InkCanvas?.GetDrawData(Width, Height, Xdpi, Ydpi);
        }

        /// <summary>
        /// Creates an ink canvas with an all-zero rectangle, replacing any existing one.
        /// </summary>
        public void CreateInkCanvas()
        {
            CreateInkCanvas( 0, 0, 0, 0);
        }

        public void CreateInkCanvas( double left, double top, double width, double height)
        {
            // 一旦クローズしてから作り直す
            if (InkCanvas != null)
            {
                // The old canvas is cleared, detached from the document view and closed before the
                // reference is dropped and a new one is built.
                ClearInkCanvas();
                ((Owner.ScrollView as ScrollViewerWrapper).DocumentView as SCLCanvasGroupDocumentView).CloseInkCanvas();

                InkCanvas.Close();
                InkCanvas = null;
            }

            InkCanvas = new InkCanvas(this, left, top, width, height);
        }

        public void ChangeInkCanvasMode(ImageTraceUtils.InkCanvasMode DrawMode, int drawWidth, int drawHeight, string drawColor)
        {
            InkCanvas?.ChangeInkCanvasMode(DrawMode, drawWidth, drawHeight, drawColor);
        }


        /// <summary>
        /// Raises the left-button-up event with empty event arguments; it does nothing when there
        /// are no subscribers.
        /// </summary>
        public void InvokeInkCanvasMouseUp()
        {
            InkCanvasMouseLeftButtonUp?.Invoke( this, new SCMouseEventArgs());
        }

        #endregion
    }
}
