// Headless implementation of the platform services for tests: figures keep their geometry,
// frames and handles keep their state, input devices report what the tests set; nothing draws.
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using MathNet.Spatial.Units;

namespace Tests.Headless
{
    /// <summary>
    /// The services a Manager takes from its platform, headless.
    /// </summary>
    public class HeadlessDependencyInjectionService : IDependencyInjectionService
    {
        /// <summary>
        /// Each service is created once per injection-service instance and kept, so every caller of
        /// one instance gets the same figure builder, UI context, factory and other services.
        /// </summary>
        public IFigureBuilder FigureBuilder { get; } = new HeadlessFigureBuilder();
        public IFreeFormFactory FreeFormFactory { get; } = new HeadlessFreeFormFactory();
        public IUIContext UIContext { get; } = new HeadlessUIContext();
        public ITextGeometryCreator TextGeometryCreator { get; } = new HeadlessTextGeometryCreator();
        public IEvents Events { get; } = new HeadlessEvents();
        public IThumbnailCreator ThumbnailCreator { get; } = new HeadlessThumbnailCreator();

        /// <summary>
        /// Makes no changes to the manager.
        /// </summary>
        public void DeviceDependentConfig(IManager manager) { }

        /// <summary>
        /// A manager on the headless canvas, with a new scene; Global gets the headless input
        /// devices and native operator, and FCM.Core the managed codec.
        /// </summary>
        public static Manager CreateManager(CanvasMatType type = CanvasMatType.Mat12)
        {
            // These assignments replace process-wide statics, so they also reach managers made
            // earlier; the test class using them sits in one xUnit collection, whose tests run one
            // at a time.
            FCM.Core.FcmDllImplementer.Instance = new FCM.Core.ManagedFcmLibrary();
            Global.InputDevices = HeadlessInputDevices.Instance;
            Global.NativeOperator = new HeadlessNativeOperator();
            // A new parameters object on each call, with screen scale 1 and 96 DPI.
            Global.DDParameters = new HeadlessDeviceParameters();
            var manager = new Manager(CollectionOrder.Descendants, new HeadlessCanvasCreator(), new HeadlessDependencyInjectionService(),
                new UnitVec2(6, 12, UnitConverter.Unit.mm));
            // The canvas type is set before the new scene is created, and "Layer" is passed to
            // CreateNew as given.
            manager.SetCanvasType(type);
            manager.CreateNew("Layer");
            return manager;
        }
    }

    /// <summary>
    /// Runs posted work at once, except while an input event is handled through
    /// <see cref="Dispatch"/>: then it runs when the event has returned, as on the platform's
    /// dispatcher.
    /// </summary>
    public class HeadlessUIContext : IUIContext
    {
        /// <summary>
        /// Static, so one queue and one depth serve every HeadlessUIContext instance and every
        /// Dispatch call in the process.
        /// </summary>
        static readonly Queue<Action> sPosted = new Queue<Action>();
        /// <summary>
        /// Counts how many Dispatch calls are running, nested ones included; 0 means no input event
        /// is being handled.
        /// </summary>
        static int sDepth;

        /// <summary>
        /// Runs at once even inside Dispatch; only BeginInvoke is deferred.
        /// </summary>
        public void Invoke(Action action) => action();
        public void BeginInvoke(Action action)
        {
            // Inside an event the work waits in FIFO order; outside one it runs before BeginInvoke
            // returns.
            if (sDepth > 0)
            {
                sPosted.Enqueue(action);
                return;
            }
            action();
        }

        /// <summary>
        /// Handles an input event, then runs the work posted meanwhile.
        /// </summary>
        public static void Dispatch(Action input)
        {
            // Raising the depth before the handler runs makes any BeginInvoke from inside it queue
            // instead of running in the middle of the handler.
            sDepth++;
            try
            {
                input();
            }
            finally
            {
                // In finally, so a throwing handler still lowers the depth. Otherwise later
                // BeginInvoke calls would queue forever.
                sDepth--;
            }
            // Only the outermost Dispatch drains the queue; a nested one returns with depth above
            // 0 and leaves the work to it. If the handler throws, this loop is skipped and the
            // queued work waits for the next outermost Dispatch. While draining, depth is 0, so
            // work posted by a dequeued action runs at once inside that action.
            while (sDepth == 0 && sPosted.Count > 0)
            {
                sPosted.Dequeue()();
            }
        }
    }

    public class HeadlessEvents : IEvents
    {
        /// <summary>
        /// There is no message loop to pump.
        /// </summary>
        public void DoEvents() { }
    }

    public class HeadlessThumbnailCreator : IThumbnailCreator
    {
        public IManager Manager { get; set; }
        /// <summary>
        /// Thumbnails come back as empty data, never null.
        /// </summary>
        public byte[] CreateFCMThumbnail() => new byte[0];
        public byte[] CreateTilingThumbnail(IEnumerable<IFreeForm> excludes) => new byte[0];
        public string CreateFCMXThumbnail(ThumbnailSetting setting) => string.Empty;
    }

    public class HeadlessDeviceParameters : IDeviceDependentParameters
    {
        /// <summary>
        /// With scale 1 and the identity mapping in HeadlessNativeOperator, one screen unit is one
        /// canvas unit.
        /// </summary>
        public double ScreenScale => 1;
        public double DPI => 96;
    }

    public class HeadlessFigureBuilder : IFigureBuilder
    {
        /// <summary>
        /// Null until SetManager is called; every figure Build makes is given this manager, null
        /// included.
        /// </summary>
        private IManager mManager;

        public void SetManager(IManager manager) => mManager = manager;

        /// <summary>
        /// A path figure, or for an image its 1 x 1 outline, which the image's caller stretches and moves.
        /// </summary>
        public IFigure Build(FigureType figType, string base64Image = "")
        {
            // An image gets one closed 1 x 1 rectangle outline at the origin.
            if (figType == FigureType.Image)
            {
                return new HeadlessFigure(mManager) { Figures = new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(0, 0, 1, 1)) }) };
            }
            // A path gets a figure with no outline yet; any other figure type gets null.
            return figType == FigureType.Path ? new HeadlessFigure(mManager) : null;
        }
    }

    /// <summary>
    /// A path figure that keeps its geometry and drawing state; a point is on it when it lies
    /// inside one of its closed outlines.
    /// </summary>
    public class HeadlessFigure : BaseFreeFormElement
    {
        /// <summary>
        /// True until SetSelectable(false); while false, ContainsPoint returns false for any point.
        /// </summary>
        private bool mSelectable = true;

        public HeadlessFigure(IManager manager) : base(manager)
        {
        }

        public override FigureType Type => FigureType.Path;
        /// <summary>
        /// Plain stored values; Visible starts true and StrokeMiterLimit starts at 4.
        /// </summary>
        public override double Width { get; set; }
        public override double Height { get; set; }
        public override double Angle { get; set; }
        public override int ZIndex { get; set; }
        public override bool Visible { get; set; } = true;
        public override long StrokeColor { get; set; }
        public override double StrokeMiterLimit { get; set; } = 4;
        public override CursorTypes Cursor => CursorTypes.Arrow;
        public PathGeometry Drawn { get; private set; }

        /// <summary>
        /// Only the left/right button and double-click events keep subscribers, and the Raise
        /// methods below fire them.
        /// </summary>
        public override event SCMouseEventHandler MouseLeftButtonDown;
        public override event SCMouseEventHandler MouseLeftButtonUp;
        public override event SCMouseEventHandler MouseRightButtonDown;
        public override event SCMouseEventHandler MouseRightButtonUp;
        /// <summary>
        /// Empty add and remove drop each subscriber, so these events never fire.
        /// </summary>
        public override event SCMouseEventHandler MouseMove { add { } remove { } }
        public override event SCMouseEventHandler MouseEnter { add { } remove { } }
        public override event SCMouseEventHandler MouseLeave { add { } remove { } }
        public override event SCMouseEventHandler MouseDoubleClick;
        public override event SCQueryCursorEventHandler SCQueryCursor { add { } remove { } }
        public override event SCKeyEventHandler KeyDown { add { } remove { } }
        public override event SCKeyEventHandler KeyUp { add { } remove { } }

        /// <summary>
        /// Passes this figure as sender in place of the given one.
        /// </summary>
        public override void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e) => MouseLeftButtonUp?.Invoke(this, e);
        /// <summary>
        /// No native shape exists, so every call returns null.
        /// </summary>
        public override T GetNativeShape<T>() => null;
        protected override IFigure AddFigure(IManager manager) => new HeadlessFigure(manager);
        public override void SetSelectable(bool canSelect) => mSelectable = canSelect;
        /// <summary>
        /// A point counts as on the figure when an odd number of closed outlines enclose it. For a
        /// square with a square hole, a point in the hole lies inside both outlines (count 2) and
        /// misses, and a point in the ring lies inside one and hits. Open outlines are left out of
        /// the count.
        /// </summary>
        public override bool ContainsPoint(DoublePoint pos) => mSelectable && Figures.Figures.Count(f => f.Closed && Encloses(f.Polygon, pos)) % 2 == 1;

        /// <summary>
        /// Even-odd ray test against the outline's corners.
        /// </summary>
        static bool Encloses(Polygon2D polygon, DoublePoint p)
        {
            bool inside = false;
            // j trails i and starts at the last corner, so the last edge joins the last corner
            // back to the first; an outline with no corners encloses nothing.
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                var a = polygon[i];
                var b = polygon[j];
                // Toggles for each edge that crosses the horizontal line through p to its right.
                // An edge only counts when one end is strictly above p and the other is not, so
                // horizontal edges are skipped and the division never has a zero denominator. For
                // the square (0,0)-(10,10) and p = (5,5), the right edge crosses at x = 10 > 5 and
                // toggles, the left at x = 0 does not, so p is inside.
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
        /// <summary>
        /// Keeps the last geometry given, so tests can read what would have been drawn.
        /// </summary>
        public override void SetGeometryData(PathGeometry pathGeometry, FillRule fillRule = FillRule.EvenOdd) => Drawn = pathGeometry;
        public override void UpdateFigureView() { }

        /// <summary>
        /// These let tests fire the button events that platform input would, with this figure as
        /// sender.
        /// </summary>
        public void RaiseMouseLeftButtonDown(SCMouseEventArgs e) => MouseLeftButtonDown?.Invoke(this, e);
        public void RaiseMouseRightButtonDown(SCMouseEventArgs e) => MouseRightButtonDown?.Invoke(this, e);
        public void RaiseMouseDoubleClick(SCMouseEventArgs e) => MouseDoubleClick?.Invoke(this, e);
    }

    public class HeadlessBackgroundImage : BackgroundImageBase
    {
        private readonly DoubleSize mSize;

        public HeadlessBackgroundImage(byte[] data, DoubleSize size) : base(data)
        {
            // The size is fixed when the image is made; GetSize always returns it.
            mSize = size;
        }

        protected override DoubleSize GetSize() => mSize;
    }

    public class HeadlessFreeFormFactory : IFreeFormFactory
    {
        /// <summary>
        /// The image at the pixel size its header gives, empty when no decoder reads it, as on the platform.
        /// </summary>
        public IBackgroundImage CreateBackgroundImage(byte[] imageData)
        {
            // Only the header is read, not the pixels; null data yields default info with width
            // and height 0.
            var info = imageData == null ? default : SkiaSharp.SKBitmap.DecodeBounds(imageData);
            return new HeadlessBackgroundImage(imageData, new DoubleSize(info.Width, info.Height));
        }

        /// <summary>
        /// Each call makes a new frame.
        /// </summary>
        public IUIFreeFormElementFrame CreateElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvasContainer) => new HeadlessElementFrame(freeForm, canvasContainer);

        public IUISelectionFrame CreateSelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer) => new HeadlessSelectionFrame(scobject, canvasContainer);
    }

    /// <summary>
    /// One handle type for every part of a selection frame; it keeps where it was put.
    /// </summary>
    public class HeadlessHandle : IUISelectionLine, IUISelectionPoint, IUISelectionRotationPoint, IUISelectionRotationLine,
        IUISelectionMovePoint, IUISelectionMoveBorder, IUISelectionPathFittingPoint
    {
        /// <summary>
        /// The handle is its own native shape.
        /// </summary>
        public object NativeShape => this;
        public bool IsVisible { get; set; }
        public PathGeometry Data { get; set; }
        public DoublePoint Center { get; set; }
        public DoublePoint Point1 { get; private set; }
        public DoublePoint Point2 { get; private set; }
        public Tuple<DoublePoint, Angle> PositionAndAngle { get; private set; }
        /// <summary>
        /// Both points are set together and kept as given.
        /// </summary>
        public void SetPoint(DoublePoint point1, DoublePoint point2)
        {
            Point1 = point1;
            Point2 = point2;
        }
        public void SetPositionAndAngle(Tuple<DoublePoint, Angle> info) => PositionAndAngle = info;
    }

    public class HeadlessSelectionFrame : UIBaseSelectionFrame
    {
        public HeadlessSelectionFrame(IScanCanvasObject scObject, ISelectionCanvasContainer canvas) : base(scObject, canvas)
        {
        }

        /// <summary>
        /// Gives tests the object this frame was created for.
        /// </summary>
        public IScanCanvasObject Target => SCObject;

        protected override void InitPath()
        {
            Line = new HeadlessHandle();
            // One new handle for each PointPosition value, so Points has an entry for every
            // position; each frame part gets its own handle object.
            foreach (PointPosition pos in Enum.GetValues(typeof(PointPosition)))
            {
                Points[pos] = new HeadlessHandle();
            }
            RotationPoint = new HeadlessHandle();
            RotationLine = new HeadlessHandle();
            MovePoint = new HeadlessHandle();
            MoveBorder = new HeadlessHandle();
            PathFittingPoint = new HeadlessHandle();
        }
    }

    public class HeadlessElementFrame : UIBaseFreeFormElementFrame
    {
        public HeadlessElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvas) : base(freeForm, canvas)
        {
        }

        /// <summary>
        /// One class serves both start/end points and control points; each call makes a new one.
        /// </summary>
        protected override IUIFreeFormElementStartEndPoint InitStartEndPoint(PathSegmentCollection figure) => new HeadlessElementPoint(this, FreeForm, figure);
        protected override IUIFreeFormElementControlPoint InitControlPoint(PathSegmentCollection figure) => new HeadlessElementPoint(this, FreeForm, figure);
        protected override IUIFreeFormBezierControlLine InitControlLine(IUIFreeFormElementStartEndPoint end, IUIFreeFormElementControlPoint ctrl) => new HeadlessControlLine(end, ctrl);
        /// <summary>
        /// With no canvas container, the selected line gets a null canvas manager.
        /// </summary>
        protected override IUIFreeFormSelectedLine InitSelectedLine(PathSegmentCollection figure, IFreeFormSegment segment) => new HeadlessSelectedLine(Canvas?.Owner, figure, segment);
        protected override UIBaseFreeFormElementLines InitElementLine() => new HeadlessElementLines(this, FreeForm);
        protected override UIBaseFreeFormElementAddPoint InitElementAddPoint() => new HeadlessAddPoint();
    }

    /// <summary>
    /// A vertex or control point handle; a press on it is passed on as the platform does.
    /// </summary>
    public class HeadlessElementPoint : UIBaseFreeFormElementPoint, IUIFreeFormElementStartEndPoint, IUIFreeFormElementControlPoint
    {
        private bool mSelected;

        public HeadlessElementPoint(IUIFreeFormElementFrame frame, IFreeForm form, PathSegmentCollection figure) : base(frame, form, figure)
        {
        }

        public IUIFreeFormElementStartEndPoint StartEndPoint { get; set; }
        /// <summary>
        /// Starts true and records the last value given to IsVisible, which has no getter here.
        /// </summary>
        public bool Shown { get; private set; } = true;
        public override bool IsVisible { set => Shown = value; }
        public override bool IsSelected => mSelected;
        /// <summary>
        /// The selected flag is only stored; nothing else changes when it is set.
        /// </summary>
        public override void SetSelected(bool isSelected) => mSelected = isSelected;
        public override void Update() { }
        protected override void SetCursor(bool global) { }
        protected override void ClearCursor() { }

        /// <summary>
        /// Carries only the canvas position of e into the element-point arguments, then takes the
        /// same OnMouseDown path as a press on the platform.
        /// </summary>
        public void Press(SCMouseEventArgs e)
        {
            var args = new SCElementPointMouseEventArgs(FreeForm, this) { CanvasPosition = e.CanvasPosition };
            OnMouseDown(this, args);
        }
    }

    public class HeadlessControlLine : UIBaseFreeFormBezierControlLine
    {
        public HeadlessControlLine(IUIFreeFormElementStartEndPoint point1, IUIFreeFormElementControlPoint point2) : base(point1, point2)
        {
        }

        /// <summary>
        /// Starts false and records the last visibility set.
        /// </summary>
        public bool Shown { get; private set; }
        public override bool IsVisible { set => Shown = value; }
        /// <summary>
        /// The stroke colour is dropped.
        /// </summary>
        protected override long Stroke { set { } }
        public override void Update() { }
    }

    public class HeadlessSelectedLine : UIBaseFreeFormSelectedLine
    {
        public HeadlessSelectedLine(ICanvasManager canvas, PathSegmentCollection figure, IFreeFormSegment segment) : base(canvas, figure, segment)
        {
        }

        protected override void InnerUpdate(PathGeometry geometry) { }
    }

    public class HeadlessElementLines : UIBaseFreeFormElementLines
    {
        public HeadlessElementLines(UIBaseFreeFormElementFrame frame, IFreeForm form) : base(frame, form)
        {
        }

        public override bool IsVisible { set { } }
        protected override void InnerUpdate(PathGeometry geometry) { }
        protected override void SetCursor(bool global) { }
        protected override void ClearCursor() { }

        /// <summary>
        /// Like HeadlessElementPoint.Press, but for a press on the outline itself, with only the
        /// canvas position copied.
        /// </summary>
        public void Press(SCMouseEventArgs e)
        {
            var args = new SCElementLineMouseEventArgs(FreeForm) { CanvasPosition = e.CanvasPosition };
            OnMouseDown(this, args);
        }
    }

    public class HeadlessAddPoint : UIBaseFreeFormElementAddPoint
    {
        /// <summary>
        /// Shown and At record the last visibility and centre given, for tests to read.
        /// </summary>
        public bool Shown { get; private set; }
        public DoublePoint At { get; private set; }
        public override bool IsVisible { set => Shown = value; }
        public override DoublePoint Center { set => At = value; }
    }

    /// <summary>
    /// Box glyphs: every character is a rectangle 0.6 of the font size wide and 0.8 high above
    /// the baseline, advancing 0.7 of the font size; a space has no outline.
    /// </summary>
    public class HeadlessTextGeometryCreator : ITextGeometryCreator
    {
        public string GeometryFontName { get; private set; }

        public GlyphCollection CreateGeometryString(TextPath textPath, string sysFontName)
        {
            // A null text path or empty text gives null and leaves GeometryFontName as it was.
            if (string.IsNullOrEmpty(textPath?.Text))
            {
                return null;
            }
            // Records the font name of the last non-empty request.
            GeometryFontName = textPath.FontName;
            var size = textPath.FontSize;
            // Any whitespace character, tab or newline included, gets an empty path but still
            // advances. For font size 10, each other character is "M0,-8 H6 V0 H0 Z", a box from
            // the baseline up to -8, advancing 7. Invariant formatting keeps a dot as the decimal
            // separator whatever the test culture.
            var glyphs = textPath.Text.Select(c => char.IsWhiteSpace(c)
                ? new GlyphInfo("", size * 0.7)
                : new GlyphInfo(FormattableString.Invariant($"M0,{-size * 0.8} H{size * 0.6} V0 H0 Z"), size * 0.7)).ToList();
            // The box height, 0.8 of the font size (8 for size 10), is passed along with the
            // glyphs.
            return new GlyphCollection(glyphs, size * 0.8, textPath);
        }
    }

    /// <summary>
    /// Keyboard state the tests set.
    /// </summary>
    public class HeadlessKeyboard : IKeyboardDevice
    {
        public bool Shift { get; set; }
        public bool Control { get; set; }
        /// <summary>
        /// No separate raw state; it always equals Control.
        /// </summary>
        public bool RawControl => Control;
        public bool Alt { get; set; }
        public bool Command { get; set; }
        /// <summary>
        /// Reports that watching began, but the callback is never called here.
        /// </summary>
        public bool StartWatchModifierKeys(Action callback) => true;
        public void EndWatchModifierKeys() { }
    }

    public class HeadlessMouse : IMouseDevice
    {
        public CursorTypes Cursor { get; set; }
        public IUserCursor UserCursor { get; set; }
        public DoublePoint Position { get; set; }
        /// <summary>
        /// Returns whatever position the test last set.
        /// </summary>
        public DoublePoint GetPosition() => Position;
    }

    public class HeadlessInputDevices : IInputDevices
    {
        /// <summary>
        /// One shared instance, which CreateManager puts in Global; keys and mouse position set by
        /// one test stay set for later managers.
        /// </summary>
        public static HeadlessInputDevices Instance { get; } = new HeadlessInputDevices();
        public HeadlessKeyboard HeadlessKeyboard { get; } = new HeadlessKeyboard();
        /// <summary>
        /// The same object as HeadlessKeyboard, so a key set there is seen through this interface.
        /// </summary>
        public IKeyboardDevice Keyboard => HeadlessKeyboard;
        public IMouseDevice Mouse { get; } = new HeadlessMouse();
    }

    /// <summary>
    /// Screen and canvas coordinates are the same; path marks are shapes on the selection layer.
    /// </summary>
    public class HeadlessNativeOperator : INativeOperator
    {
        /// <summary>
        /// Both directions are the identity and ignore the manager, so converting a point and back
        /// returns it unchanged.
        /// </summary>
        public DoublePoint CanvasToScreen(IManager manager, double x, double y) => new DoublePoint(x, y);
        public DoublePoint ScreenToCanvas(IManager manager, double x, double y) => new DoublePoint(x, y);
        /// <summary>
        /// There is no pointer to capture or release.
        /// </summary>
        public void CaptureMouse(ICanvasContainer canvas) { }
        public void ReleaseMouseCapture(ICanvasContainer canvas) { }
        /// <summary>
        /// Each call makes a new mark for the given manager.
        /// </summary>
        public IPathFigureMark CreatePathFigureMark(IManager manager) => new HeadlessPathFigureMark(manager);
    }

    public class HeadlessShape : IShapeWrapper
    {
        public object Tag { get; set; }
        public object NativeShape => this;
    }

    public class HeadlessPathFigureMark : BasePathFigureMark
    {
        public HeadlessPathFigureMark(IManager manager) : base(manager)
        {
        }

        /// <summary>
        /// A point shape carries its stroke colour in Tag so tests can read it; the other shapes
        /// leave Tag null.
        /// </summary>
        protected override IShapeWrapper CreatePoint(long strokeColor) => new HeadlessShape { Tag = strokeColor };
        protected override IShapeWrapper CreateSnapped() => new HeadlessShape();
        protected override IShapeWrapper CreateControlPoint() => new HeadlessShape();
        protected override IShapeWrapper CreateConnector() => new HeadlessShape();
        /// <summary>
        /// Connector positions are dropped.
        /// </summary>
        protected override void SetConnectorPos(IShapeWrapper connector, double x, double y, double cx, double cy) { }
    }
}
