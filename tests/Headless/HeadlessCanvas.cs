// Headless implementation of the canvas layer for tests: the canvases keep their children and
// sizes but draw nothing, so a Manager can start and run on Linux.
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.DragDrop;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace Tests.Headless
{
    /// <summary>
    /// Builds the headless canvases.
    /// </summary>
    public class HeadlessCanvasCreator : ICanvasCreator
    {
        /// <summary>
        /// Stands in for the platform canvas layer so a canvas manager can be built and driven
        /// without a window. HeadlessCanvasCreator hands out one headless object per factory call,
        /// and each panel keeps only state: placed shapes, figures in a list, frames, scroll
        /// position, sheet size. Nothing raises mouse events on its own; tests call the Raise
        /// methods, DragTo/EndDrag on the top canvas, and Type on the text canvas. The text canvas
        /// and canvas back read through their Owner (and Owner.Owner), so those must be assigned
        /// before the members that use them run. Root is a plain object with no content.
        /// </summary>
        public object Root { get; } = new object();

        /// <summary>
        /// Every factory method ignores its parent argument and returns a new, unconnected object
        /// whose Owner is still null; the caller wires ownership.
        /// </summary>
        public IScrollViewerWrapper CreateScrollViewerForCanvas(object parent) => new HeadlessScrollViewer();

        public IGridPanel CreateGrid(IScrollViewerWrapper scrollviewer) => new HeadlessGridPanel();

        public IPanelWrapper CreateCanvasWrapper(IGridPanel parent) => new HeadlessPanel();

        public ICanvasBack CreateCanvasBack(IGridPanel parent) => new HeadlessCanvasBack();

        public ICanvasContainer CreateCanvasContainer(IGridPanel parent) => new HeadlessCanvasContainer();

        /// <summary>
        /// The shape operator canvas is just a plain HeadlessPanel, so it has the mouse Raise
        /// methods but no figure list.
        /// </summary>
        public IShapeOperatorCanvas CreateShapeOperatorCanvas(object parent) => new HeadlessPanel();

        public ISelectionCanvasContainer CreateSelectionCanvasContainer(IGridPanel parent) => new HeadlessSelectionCanvas();

        public ITopCanvasContainer CreateTopCanvasContainer(IGridPanel parent) => new HeadlessTopCanvas();

        public ITextObjectCanvasContainer CreateTextObjectCanvasContainer(IGridPanel parent) => new HeadlessTextCanvas();
    }

    /// <summary>
    /// A panel that keeps its shapes and size; mouse events are raised only by the tests.
    /// </summary>
    public class HeadlessPanel : IShapeOperatorCanvas
    {
        /// <summary>
        /// Keyed by the shape object itself, so adding the same shape twice overwrites its position
        /// instead of storing a second entry.
        /// </summary>
        private readonly Dictionary<object, DoublePoint> mShapes = new Dictionary<object, DoublePoint>();

        public ICanvasManager Owner { get; set; }
        public long Color { get; set; }
        public DoublePoint ScreenPos => new DoublePoint(0, 0);
        public DoublePoint Pos => new DoublePoint(0, 0);
        public double X => 0;
        public double Y => 0;
        /// <summary>
        /// The default 1000 by 800 size matches the physical and virtual size that
        /// HeadlessScrollViewer reports.
        /// </summary>
        public double Width { get; set; } = 1000;
        public double Height { get; set; } = 800;
        public double Scale { get; set; } = 1;
        public bool Visible { get; private set; } = true;

        /// <summary>
        /// SizeChanged, MouseEnter and MouseLeave have empty accessors, so handlers added to them
        /// are dropped and can never run; the other mouse events fire only through the Raise
        /// methods below.
        /// </summary>
        public event SCSizeChangedHandler SizeChanged { add { } remove { } }
        public event SCMouseEventHandler MouseMove;
        public event SCMouseEventHandler MouseDoubleClick;
        public event SCMouseEventHandler MouseLeftButtonDown;
        public event SCMouseEventHandler MouseLeftButtonUp;
        public event SCMouseEventHandler MouseRightButtonDown;
        public event SCMouseEventHandler MouseRightButtonUp;
        public event SCMouseEventHandler MouseEnter { add { } remove { } }
        public event SCMouseEventHandler MouseLeave { add { } remove { } }

        /// <summary>
        /// Returns this panel when it implements T, otherwise null; for example
        /// GetContainer&lt;IGridPanel&gt;() gives the panel back on a HeadlessGridPanel but null on
        /// a plain HeadlessPanel.
        /// </summary>
        public T GetContainer<T>() where T : class => this as T;
        public void Init(object obj) { }
        public bool IsEquals(object obj) => ReferenceEquals(obj, this);
        public void Update() { }
        /// <summary>
        /// Returns the point unchanged, which agrees with every panel reporting position (0, 0) and
        /// no transform.
        /// </summary>
        public DoublePoint ConvertPointTo(DoublePoint point, IPanelWrapper relativeTo) => point;
        public void Hide() => Visible = false;
        public void Show() => Visible = true;

        public void AddShape(object shape, double x, double y) => mShapes[shape] = new DoublePoint(x, y);
        /// <summary>
        /// Only repositions shapes already added; a shape never added stays absent rather than
        /// being placed.
        /// </summary>
        public void MoveShape(object shape, double x, double y)
        {
            if (mShapes.ContainsKey(shape))
            {
                mShapes[shape] = new DoublePoint(x, y);
            }
        }
        public void RemoveShape(object shape) => mShapes.Remove(shape);
        /// <summary>
        /// Lists only keys that implement IShapeWrapper; other placed objects appear only in
        /// PlacedShapes.
        /// </summary>
        public IEnumerable<IShapeWrapper> Shapes => mShapes.Keys.OfType<IShapeWrapper>();

        /// <summary>
        /// Shapes placed on the panel, wrappers or not, with their positions.
        /// </summary>
        public IReadOnlyDictionary<object, DoublePoint> PlacedShapes => mShapes;

        /// <summary>
        /// Each Raise method calls the handlers synchronously on the test's thread and does nothing
        /// when none are attached.
        /// </summary>
        public void RaiseMouseLeftButtonDown(SCMouseEventArgs e) => MouseLeftButtonDown?.Invoke(this, e);
        public void RaiseMouseLeftButtonUp(SCMouseEventArgs e) => MouseLeftButtonUp?.Invoke(this, e);
        public void RaiseMouseRightButtonDown(SCMouseEventArgs e) => MouseRightButtonDown?.Invoke(this, e);
        public void RaiseMouseRightButtonUp(SCMouseEventArgs e) => MouseRightButtonUp?.Invoke(this, e);
        public void RaiseMouseMove(SCMouseEventArgs e) => MouseMove?.Invoke(this, e);
        public void RaiseMouseDoubleClick(SCMouseEventArgs e) => MouseDoubleClick?.Invoke(this, e);
    }

    public class HeadlessGridPanel : HeadlessPanel, IGridPanel
    {
        /// <summary>
        /// Records the last cursor set; before any SetCursor it holds the default value of
        /// CursorTypes.
        /// </summary>
        public CursorTypes Cursor { get; private set; }
        public void SetCursor(CursorTypes cursorType) => Cursor = cursorType;
    }

    /// <summary>
    /// Keeps the figures added to the canvas, in order.
    /// </summary>
    public class HeadlessCanvasContainer : HeadlessPanel, ICanvasContainer
    {
        /// <summary>
        /// Figures are kept in insertion order; the index returned by Add is the position in this
        /// list.
        /// </summary>
        public IList<IFigure> Items { get; } = new List<IFigure>();
        public IFigure this[int index] => Items[index];
        /// <summary>
        /// Taken from the manager's owner; when either Owner link is null the order falls back to
        /// TopIsLast.
        /// </summary>
        public CollectionOrder Order => Owner?.Owner?.Order ?? CollectionOrder.TopIsLast;

        /// <summary>
        /// Returns the new index, or -1 for a null or already-present figure; adding A then B
        /// returns 0 and 1, and adding A again returns -1 and leaves the list unchanged.
        /// </summary>
        public int Add(IFigure item)
        {
            if (item == null || Items.Contains(item))
            {
                return -1;
            }
            Items.Add(item);
            return Items.Count - 1;
        }

        public void Clear() => Items.Clear();
        /// <summary>
        /// Only figures that implement ICollectable can match, and the first with the given Id
        /// wins; no match gives null.
        /// </summary>
        public IFigure Find(int Id) => Items.FirstOrDefault(f => (f as ICollectable)?.Id == Id);
        public bool IsValid(int index) => index > -1 && index < Items.Count;
        public void Remove(IFigure item) => Items.Remove(item);
        /// <summary>
        /// An Id with no match passes null to List.Remove, which finds nothing and leaves Items as
        /// it was.
        /// </summary>
        public void Remove(int Id) => Remove(Find(Id));
    }

    /// <summary>
    /// Keeps the selection and element frames it is given.
    /// </summary>
    public class HeadlessSelectionCanvas : HeadlessCanvasContainer, ISelectionCanvasContainer
    {
        /// <summary>
        /// Frames and selected lines live in their own lists, apart from Items; the Add and Remove
        /// overloads pick the list by argument type.
        /// </summary>
        public List<IUISelectionFrame> SelectionFrames { get; } = new List<IUISelectionFrame>();
        public List<IUIFreeFormElementFrame> ElementFrames { get; } = new List<IUIFreeFormElementFrame>();
        public List<IUIFreeFormSelectedLine> SelectedLines { get; } = new List<IUIFreeFormSelectedLine>();

        public long SelectingBorderColor { get; set; }
        public long SelectingAreaColor { get; set; }
        public bool EnableSelection { get; set; } = true;
        /// <summary>
        /// The selecting rectangle and resize tooltip are created once per canvas and never
        /// replaced.
        /// </summary>
        public ISelectingRect SelectingRect { get; } = new HeadlessSelectingRect();
        public IResizeToolTip ResizeToolTip { get; } = new HeadlessResizeToolTip();
        public bool SelectorVisible { get; private set; } = true;

        public void Init() { }
        /// <summary>
        /// Unlike figure Add, these overloads accept duplicates and nulls; Remove takes out the
        /// first equal entry only.
        /// </summary>
        public void Add(IUISelectionFrame frame) => SelectionFrames.Add(frame);
        public void Remove(IUISelectionFrame frame) => SelectionFrames.Remove(frame);
        public void Add(IUIFreeFormElementFrame frame) => ElementFrames.Add(frame);
        public void Remove(IUIFreeFormElementFrame frame) => ElementFrames.Remove(frame);
        public void Add(IUIFreeFormSelectedLine line) => SelectedLines.Add(line);
        public void Remove(IUIFreeFormSelectedLine line) => SelectedLines.Remove(line);
        public void VisibleSelector() => SelectorVisible = true;
        public void HiddenSelector() => SelectorVisible = false;

        /// <summary>
        /// The collection interface's Add goes through the container's Add, so a null or duplicate
        /// figure is silently skipped and the index is discarded.
        /// </summary>
        void ICollection<IFigure>.Add(IFigure item) => Add(item);
        /// <summary>
        /// Reports whether the figure was present, as ICollection requires.
        /// </summary>
        bool ICollection<IFigure>.Remove(IFigure item) => Items.Remove(item);
        public int Count => Items.Count;
        public bool IsReadOnly => false;
        public bool Contains(IFigure item) => Items.Contains(item);
        public void CopyTo(IFigure[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);
        public IEnumerator<IFigure> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class HeadlessSelectingRect : ISelectingRect
    {
        public object NativeShape => this;
        /// <summary>
        /// Bounds start as an empty rect; SetSize always places the rectangle at the origin with
        /// the given width and height.
        /// </summary>
        public Rect Bounds { get; private set; } = new Rect();
        public void SetSize(double width, double height) => Bounds = new Rect(0, 0, width, height);
    }

    public class HeadlessResizeToolTip : IResizeToolTip
    {
        /// <summary>
        /// The text callbacks are stored but never called here, since Update does nothing.
        /// </summary>
        private readonly List<Func<string>> mTexts = new List<Func<string>>();
        public bool IsVisible { get; set; }
        public long Background { get; set; }
        public long Foreground { get; set; }
        public void AddText(Func<string> text) => mTexts.Add(text);
        public void Clear() => mTexts.Clear();
        public void Show() => IsVisible = true;
        public void Update() { }
        public void Remove() => IsVisible = false;
    }

    /// <summary>
    /// Runs a drag: the tests feed the moves, as the platform's top layer does.
    /// </summary>
    public class HeadlessTopCanvas : HeadlessCanvasContainer, ITopCanvasContainer
    {
        /// <summary>
        /// Holds the drag action only between BeginDrag and EndDrag; it is null otherwise.
        /// </summary>
        private IDragDropAction mAction;
        private DoublePoint mLast;

        public bool Dragging { get; private set; }
        public TopCanvasDragType DragType { get; private set; }

        /// <summary>
        /// Stores the action, type, flag and start point before calling OnDragBegin, so a DragTo or
        /// EndDrag reached from inside OnDragBegin already finds the drag active.
        /// </summary>
        public void BeginDrag(double x, double y, IDragDropAction dragDropAction, TopCanvasDragType type)
        {
            mAction = dragDropAction;
            DragType = type;
            Dragging = true;
            mLast = new DoublePoint(x, y);
            dragDropAction.OnDragBegin(x, y);
        }

        /// <summary>
        /// The pointer moved to (x, y) in canvas units while dragging.
        /// </summary>
        public void DragTo(double x, double y)
        {
            // Moves that arrive while no drag is running are ignored.
            if (!Dragging)
            {
                return;
            }
            // Passes the absolute point and the step since the previous point; after BeginDrag(10,
            // 10), DragTo(15, 12) reports a step of (5, 2) and a following DragTo(15, 20) reports
            // (0, 8).
            mAction.OnMouseMove(x, y, x - mLast.X, y - mLast.Y);
            mLast = new DoublePoint(x, y);
        }

        /// <summary>
        /// Ends the drag and calls OnDragEnd on the stored action; a second EndDrag finds Dragging
        /// false and returns.
        /// </summary>
        public void EndDrag()
        {
            if (!Dragging)
            {
                return;
            }
            // State is cleared before OnDragEnd runs, so a new drag begun from inside OnDragEnd is
            // kept rather than wiped out afterwards.
            Dragging = false;
            DragType = TopCanvasDragType.None;
            var action = mAction;
            mAction = null;
            action.OnDragEnd();
        }

        void ICollection<IFigure>.Add(IFigure item) => Add(item);
        bool ICollection<IFigure>.Remove(IFigure item) => Items.Remove(item);
        public int Count => Items.Count;
        public bool IsReadOnly => false;
        public bool Contains(IFigure item) => Items.Contains(item);
        public void CopyTo(IFigure[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);
        public IEnumerator<IFigure> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>
    /// Text input layer whose text box only keeps what the tests type; glyphs come from the
    /// headless text geometry. As on the platform, a release on the layer goes to the text
    /// manager while the layer takes input, and Return ends the input as a lost focus.
    /// </summary>
    public class HeadlessTextCanvas : HeadlessPanel, ITextObjectCanvasContainer
    {
        /// <summary>
        /// One geometry creator per text canvas serves every GetGeometryString call.
        /// </summary>
        private readonly HeadlessTextGeometryCreator mGeometry = new HeadlessTextGeometryCreator();
        private bool mEditMode;

        public HeadlessTextCanvas()
        {
            // Forwards a left-button release to the text manager through
            // HeadlessUIContext.Dispatch, only while IsCanvasEnable is true; Owner and Owner.Owner
            // must be set by then or the forward throws.
            MouseLeftButtonUp += (sender, e) =>
            {
                if (IsCanvasEnable)
                {
                    HeadlessUIContext.Dispatch(() => Owner.Owner.TextObjectCanvasManager.CanvasMouseUp(sender, e));
                }
            };
        }

        public ITextBoxProperty TextBoxProperty { get; } = new HeadlessTextBoxProperty();
        public bool IsEditMode
        {
            get => mEditMode;
            // Entering edit mode always enables the canvas; leaving it hides the box and disables
            // the canvas only when the text manager is waiting, otherwise IsCanvasEnable keeps its
            // value. Setting false reads Owner.Owner, which must be set.
            set
            {
                mEditMode = value;
                if (value)
                {
                    IsCanvasEnable = true;
                }
                else if (Owner.Owner.TextObjectCanvasManager.IsWaitingState)
                {
                    HideTextBox();
                    IsCanvasEnable = false;
                }
            }
        }
        /// <summary>
        /// Starts false, so releases are not forwarded until edit mode turns it on or a test sets
        /// it.
        /// </summary>
        public bool IsCanvasEnable { get; set; }
        public bool TextBoxVisibility { get; private set; }
        public TextPath TextPath { get; private set; }
        public double ScaleX => 1;
        public double ScaleY => 1;

        public event SCRoutedEventHandler GotFocus { add { } remove { } }
        /// <summary>
        /// Only LostFocus keeps handlers; GotFocus drops them, so focus gain never reaches the text
        /// manager.
        /// </summary>
        public event SCRoutedEventHandler LostFocus;

        /// <summary>
        /// Starts an empty TextPath from the current text box properties; a null FontStyle or
        /// FontWeight passes null through, and the x, y position is ignored.
        /// </summary>
        public void CreateTextBox(double x, double y)
        {
            TextPath = new TextPath("", TextBoxProperty.FontName, TextBoxProperty.FontStyle?.WinFontStyle, TextBoxProperty.FontWeight?.WinFontWeight,
                TextBoxProperty.FontSize, TextBoxProperty.LetterSpacing, TextBoxProperty.LetterSpacingUnit);
            TextBoxVisibility = true;
        }
        public void CreateTextBox(IFreeForm freeForm)
        {
            // The box starts from the free form's own TextPath via Clone, called with the form
            // itself.
            TextPath = freeForm.TextPath.Clone(freeForm);
            TextBoxVisibility = true;
        }

        /// <summary>
        /// Keys typed into the open text box, then Return.
        /// </summary>
        public void Type(string text)
        {
            // Replaces the whole text rather than appending, so Type("ab") then Type("c") leaves
            // "c"; a text box must exist first or TextPath is null and this throws. LostFocus then
            // ends the input as Return would.
            TextPath.Text = text;
            LostFocus?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses the box's current TextPath; with no box open the result carries null Glyphs and a
        /// null FontName.
        /// </summary>
        public SVGText GetGeometryString() => GetGeometryStringAndFontName(TextPath);

        /// <summary>
        /// The excludeOverlap flag is ignored; glyphs come straight from the headless geometry
        /// creator.
        /// </summary>
        public GlyphCollection GetGeometryString(TextPath textPath, bool excludeOverlap) => mGeometry.CreateGeometryString(textPath, null);

        public SVGText GetGeometryStringAndFontName(TextPath textPath)
        {
            return new SVGText { Glyphs = textPath == null ? null : mGeometry.CreateGeometryString(textPath, null), FontName = textPath?.FontName };
        }

        public void HideTextBox() => TextBoxVisibility = false;
        public void OnSizeChanged() { }
        public void Init() { }
        /// <summary>
        /// The text origin is always (0, 0), whatever the path or flip.
        /// </summary>
        public DoublePoint CalcTextOrigin(TextPath textPath, bool flipY = false) => new DoublePoint(0, 0);
    }

    public class HeadlessTextBoxProperty : ITextBoxProperty
    {
        public string FontName { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public long FillColor { get; set; }
        public long StrokeColor { get; set; }
        public int StrokeThickness { get; set; }
        public double FontSize { get; set; }
        public double LetterSpacing { get; set; }
        public UnitConverter.Unit LetterSpacingUnit { get; set; }
        public string FontFaceName { get; set; }
    }

    public class HeadlessScrollViewer : IScrollViewerWrapper
    {
        public ICanvasManager Owner { get; set; }
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Raised once by every scroll method, since each goes through ScrollXY, even when the
        /// position does not change.
        /// </summary>
        public event ScrollChangedEventHandler ScrollChanged;
        public event MouseWheelEventHandler PreviewMouseWheel { add { } remove { } }
        /// <summary>
        /// Starts at (0, 0); only the scroll methods change it.
        /// </summary>
        public DoublePoint Position { get; private set; } = new DoublePoint(0, 0);
        public double PhysicalWidth => 1000;
        public double PhysicalHeight => 800;
        public double VirtualWidth => 1000;
        public double VirtualHeight => 800;
        public double PhysicalWorkAreaWidth => 1000;
        public double PhysicalWorkAreaHeight => 800;
        public bool IsRulerInScrollArea => true;
        public int ToolChanges { get; private set; }
        public T GetContainer<T>() where T : class => this as T;

        /// <summary>
        /// ScrollX and ScrollY keep the other coordinate and route through ScrollXY.
        /// </summary>
        public void ScrollX(double x) => ScrollXY(x, Position.Y);
        public void ScrollY(double y) => ScrollXY(Position.X, y);
        public void ScrollXY(double x, double y)
        {
            Position = new DoublePoint(x, y);
            ScrollChanged?.Invoke(this, new ScrollChangedEventArgs(x, y));
        }
        /// <summary>
        /// Adds to the current position; at (100, 50), ScrollDelta(-20, 10) moves to (80, 60).
        /// </summary>
        public void ScrollDelta(double dx, double dy) => ScrollXY(Position.X + dx, Position.Y + dy);
        /// <summary>
        /// Treats its arguments as the absolute position to scroll to, with no centring.
        /// </summary>
        public void ScrollToCenter(double dx, double dy) => ScrollXY(dx, dy);
        /// <summary>
        /// Counts tool mode changes so tests can check how often the canvas was told.
        /// </summary>
        public void ToolModeChanged() => ToolChanges++;
    }

    /// <summary>
    /// The sheet and its cut area are computed as the platform does; nothing is drawn.
    /// </summary>
    public class HeadlessCanvasBack : HeadlessPanel, ICanvasBack
    {
        /// <summary>
        /// Maps each mat type to its file name only; resource names and margins are dropped.
        /// MatEnabled and ContainsMatConfig read this map.
        /// </summary>
        private readonly Dictionary<CanvasMatType, string> mMats = new Dictionary<CanvasMatType, string>();
        private CanvasSizeInfo mInfo;

        /// <summary>
        /// Reports CanvasSizeInfo.None until CreateBackFactors has run.
        /// </summary>
        public CanvasSizeInfo CurrentSizeInfo => mInfo ?? CanvasSizeInfo.None;
        public Rect WorkArea { get; private set; } = new Rect();
        public Rect WorkAreaFromCanvasOrigin => WorkArea;
        public PathSegmentCollection WorkAreaGeometry => Owner.WorkAreaGeometry;
        public Rect CanvasArea { get; private set; } = new Rect();
        public DoubleSize Margin => new DoubleSize(0, 0);
        public DoublePoint OriginOfPixel => new DoublePoint(0, 0);
        public DoublePoint TopLeft => new DoublePoint(0, 0);
        public DoublePoint DistanceFromOrigin => new DoublePoint(0, 0);
        public CanvasMatType Type { get; set; }
        public bool GridVisible { get; set; }
        public bool CutAreaVisible { get; set; } = true;
        public double? CustomStrokeThickness { get; set; }
        /// <summary>
        /// Falls back to Owner.OnePixel when no custom thickness is set, so Owner must be assigned
        /// before it is read.
        /// </summary>
        public double StrokeThickness => CustomStrokeThickness ?? Owner.OnePixel;
        public bool AlignMarkVisible { get; set; }
        public bool AlignMarkActuallyVisible => AlignMarkVisible;
        public bool BorderVisible { get; set; }
        public long BorderColor { get; set; }
        public CanvasBackLineType BorderType { get; set; }
        public CanvasBackLineType GridType { get; set; }
        public bool MatVisible { get; set; }
        public bool MatEnabled => ContainsMatConfig(Type);
        public double GridSize { get; private set; }
        public UnitConverter.Unit GridSizeUnit { get; set; }
        public long GridColor { get; set; }
        public long BackColor { get; set; }
        public bool RulerVisible { get; set; }
        public UnitConverter.Unit RulerUnit { get; set; }
        public RulerIndicaterPosition RulerIndicaterPositionForVertical { get; set; }
        public int RulerScale { get; set; } = 1;

        public void Init() { }
        public void SetCanvasAlignMark(IShapeOperatorCanvas canvas) { }
        /// <summary>
        /// Registering the same mat type again replaces its file name.
        /// </summary>
        public void AddMat(CanvasMatType type, string filename, string resourceName) => mMats[type] = filename;
        public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit) => mMats[type] = filename;

        public void CreateBackFactors(CanvasMatType type, DoubleSize freeSize)
        {
            // Free, Tiling and ImageTraceMat each have their own size factory fed with freeSize;
            // every other type, such as Mat12, goes through GetInfo with its type.
            Type = type;
            switch (type)
            {
                case CanvasMatType.Free: mInfo = CanvasSizeInfo.GetFreeInfo(freeSize); break;
                case CanvasMatType.Tiling: mInfo = CanvasSizeInfo.GetTilingInfo(freeSize); break;
                case CanvasMatType.ImageTraceMat: mInfo = CanvasSizeInfo.GetImageTraceMatInfo(freeSize); break;
                default: mInfo = CanvasSizeInfo.GetInfo(type, freeSize); break;
            }
            // The canvas area spans the whole sheet from the origin, with the size info's
            // millimetre width and height converted to canvas units.
            CanvasArea = new Rect(0, 0, UnitConverter.MMToSC(CurrentSizeInfo.AllWidth), UnitConverter.MMToSC(CurrentSizeInfo.AllHeight));
            // The work area is taken from the bounds of Owner.WorkAreaGeometry after Type and the
            // size info are set, so Owner must be assigned before this call.
            WorkArea = WorkAreaGeometry.GetBounds();
        }

        public void ChangedForRuler() { }
        /// <summary>
        /// Delegates to CanvasSizeInfo.GetMatSize, passing this canvas back along with the type.
        /// </summary>
        public DoubleSize GetMatSize(CanvasMatType type) => CanvasSizeInfo.GetMatSize(type, this);
        /// <summary>
        /// Ignores the requested type and returns the current sheet size in canvas units.
        /// </summary>
        public DoubleSize GetMatBackSize(CanvasMatType type) => CurrentSizeInfo.AllSizeSC;
        public bool ContainsMatConfig(CanvasMatType type) => mMats.ContainsKey(type);
        /// <summary>
        /// Stores the grid size converted to canvas units and keeps the unit it was given in.
        /// </summary>
        public void SetGridSize(double size, UnitConverter.Unit unit)
        {
            GridSize = UnitConverter.ToSC(size, unit);
            GridSizeUnit = unit;
        }
        public void SetRulerUnit(UnitConverter.Unit unit) => RulerUnit = unit;
        public DoubleSize GetRulerSize(bool needSC, bool force) => new DoubleSize(0, 0);
        /// <summary>
        /// No image is drawn; the returned id is always 0.
        /// </summary>
        public int DrawImage(IBackgroundImage backgroundImage, double left, double top, double width, double height) => 0;
        public void ClearImage() { }
        public void ClearImage(int id) { }
        public event SCMouseEventHandler InkCanvasMouseLeftButtonUp { add { } remove { } }
        public void CreateInkCanvas(double left, double top, double width, double height) { }
        public void ClearInkCanvas() { }
        /// <summary>
        /// Always returns an empty array, whatever size or resolution is asked for.
        /// </summary>
        public byte[] GetDrawData(int width, int height, float xdpi, float ydpi) => new byte[0];
        public void ChangeInkCanvasMode(ScanCanvas.ImageTrace.ImageTraceUtils.InkCanvasMode mode, int drawWidth, int drawHeight, string drawColor) { }
    }
}
