/*
 * Builds the stack of platform canvas layers through an ICanvasCreator, then acts as the single
 * front for them. Figure calls go to the figure layer, sheet, grid, ruler and mat settings pass
 * through to the back canvas, and free-form adds go to the owner's object implementation. The zoom
 * is kept here as pixels per canvas unit, clamped by a percent range, and pushed to the zoomed
 * layers, the listeners and the selection on each change. Sheet geometry such as the cut area and
 * the align mark areas is derived from the back canvas's current size info in millimetres. Init
 * must run after the owner is set and before the back, selection and text layers are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// キャンバスの各レイヤー、用紙、表示倍率を管理するクラスです。The layers come from the
    /// platform's canvas creator; the sheet, work area, align marks and zoom are kept here.
    /// </summary>
    public class CanvasManager : ManagerBase, ICanvasManager
    {
        /// <summary>
        /// 表示倍率の既定の最小値(%)です。
        /// </summary>
        public const double DEFAULT_MIN_SCALE_PERCENT = 10;

        /// <summary>
        /// 表示倍率の既定の最大値(%)です。
        /// </summary>
        public const double DEFAULT_MAX_SCALE_PERCENT = 1000;

        /// <summary>
        /// Pixels per canvas unit at 100%; every percent is taken relative to it, so a base of 2
        /// and a scale of 3 read as 150%.
        /// </summary>
        private readonly double mScaleBase;
        /// <summary>
        /// Current pixels per canvas unit; after construction it is changed only through the
        /// ScalePercent setter.
        /// </summary>
        private double mScale;
        /// <summary>
        /// The view margin in canvas units, set by SetViewMargin.
        /// </summary>
        private DoubleSize mViewMargin;
        /// <summary>
        /// The free canvas size in millimetres, handed to the back canvas by every SetCanvasType
        /// call; it keeps its last value when another type is chosen.
        /// </summary>
        private DoubleSize mFreeSize;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; the figure layer is updated only when it falls back
        /// to zero.
        /// </summary>
        private int mUpdateCount;

        /// <summary>
        /// プラットフォームのキャンバス群を生成します。
        /// </summary>
        /// <param name="creator">キャンバスの生成インターフェース実装クラス</param>
        /// <param name="scaleBase">倍率100%のときの1SCあたりのピクセル数</param>
        public CanvasManager(ICanvasCreator creator, double scaleBase)
        {
            // Starting at the base puts the zoom at 100%; this skips the clamp and ApplyScale, so
            // no layer receives a scale here.
            mScaleBase = scaleBase;
            mScale = scaleBase;
            MinScalePercent = DEFAULT_MIN_SCALE_PERCENT;
            MaxScalePercent = DEFAULT_MAX_SCALE_PERCENT;
            // The layers are built bottom to top: spacer, back, figures, align marks, selection,
            // top (drag) and text.
            ScrollView = creator.CreateScrollViewerForCanvas(creator.Root);
            // The grid inside the scroll view is the parent every stacked layer is created in.
            CanvasRoot = creator.CreateGrid(ScrollView);
            CanvasSpacer = creator.CreateCanvasWrapper(CanvasRoot);
            CanvasBack = creator.CreateCanvasBack(CanvasRoot);
            CanvasView = creator.CreateCanvasContainer(CanvasRoot);
            CanvasAlignMark = creator.CreateShapeOperatorCanvas(CanvasRoot);
            CanvasSelect = creator.CreateSelectionCanvasContainer(CanvasRoot);
            CanvasTop = creator.CreateTopCanvasContainer(CanvasRoot);
            CanvasText = creator.CreateTextObjectCanvasContainer(CanvasRoot);
            // The ruler canvas hangs on the root beside the scroll view, not in the grid, so it
            // does not scroll with the layers and is not among the zoomed layers.
            CanvasRuler = creator.CreateShapeOperatorCanvas(creator.Root);
        }

        /// <summary>
        /// Runs once the owner is set: every layer gets this manager as its owner before the back
        /// and selection canvases initialise.
        /// </summary>
        public override void Init()
        {
            // Panels skips any layer the creator returned as null.
            foreach (var p in Panels)
            {
                p.Owner = this;
            }
            if (ScrollView != null)
            {
                ScrollView.Owner = this;
            }
            CanvasBack.Init();
            // The back canvas gets the align mark layer to draw the marks into.
            CanvasBack.SetCanvasAlignMark(CanvasAlignMark);
            CanvasSelect.Init();
            CanvasText.Init();
        }

        /// <summary>
        /// Every layer, the ruler included, with nulls dropped; the array is built anew on each
        /// enumeration.
        /// </summary>
        IEnumerable<IPanelWrapper> Panels =>
            new IPanelWrapper[] { CanvasRoot, CanvasSpacer, CanvasBack, CanvasView, CanvasAlignMark, CanvasSelect, CanvasTop, CanvasText, CanvasRuler }
            .Where(p => p != null);

        /// <summary>
        /// The layers drawn in canvas units, which follow the zoom.
        /// </summary>
        IEnumerable<IPanelWrapper> ScaledPanels =>
            new IPanelWrapper[] { CanvasSpacer, CanvasBack, CanvasView, CanvasTop }.Where(p => p != null);

        /// <inheritdoc/>
        public IScrollViewerWrapper ScrollView { get; }
        /// <inheritdoc/>
        public IGridPanel CanvasRoot { get; }
        /// <inheritdoc/>
        public IPanelWrapper CanvasSpacer { get; }
        /// <inheritdoc/>
        public ICanvasBack CanvasBack { get; }
        /// <inheritdoc/>
        public ICanvasContainer CanvasView { get; }
        /// <inheritdoc/>
        public IShapeOperatorCanvas CanvasAlignMark { get; }
        /// <inheritdoc/>
        public IShapeOperatorCanvas CanvasRuler { get; }
        /// <inheritdoc/>
        public ISelectionCanvasContainer CanvasSelect { get; }
        /// <inheritdoc/>
        public ITopCanvasContainer CanvasTop { get; }
        /// <inheritdoc/>
        public ITextObjectCanvasContainer CanvasText { get; }

        /// <inheritdoc/>
        public IList<IFigure> Items => CanvasView.Items;

        /// <inheritdoc/>
        public CanvasMatType Type => CanvasBack.Type;

        /// <inheritdoc/>
        public CanvasMatType TypeForFCM => CanvasSizeInfo.GetMatTypeForFCM(Type, CanvasBack);

        /// <inheritdoc/>
        public event SCCanvasEventHandler ScaleChanged;

        /// <inheritdoc/>
        public double Scale
        {
            get { return mScale; }
            // Goes through ScalePercent so the clamp and the change check apply: with a base of 2,
            // setting 0.1 asks for 5%, which is raised to the 10% minimum, giving 0.2.
            set { ScalePercent = value / mScaleBase * 100; }
        }

        /// <inheritdoc/>
        public double ScalePercent
        {
            get { return mScale / mScaleBase * 100; }
            set
            {
                // Clamps first, then converts: with base 2 and 50% the scale becomes 1. If
                // MinScalePercent exceeds MaxScalePercent, the outer Math.Max wins and the minimum
                // is used.
                var percent = Math.Max(MinScalePercent, Math.Min(MaxScalePercent, value));
                var scale = mScaleBase * percent / 100;
                // An unchanged scale returns before ApplyScale, so no event, message or selection
                // update is sent; ZoomToCurrent is the way to push the same scale again.
                if (scale == mScale)
                {
                    return;
                }
                mScale = scale;
                ApplyScale();
            }
        }

        /// <inheritdoc/>
        public double MinScalePercent { get; set; }

        /// <inheritdoc/>
        public double MaxScalePercent { get; set; }

        /// <inheritdoc/>
        public double OnePixel => 1 / mScale;

        /// <summary>
        /// Hands the scale to the zoomed layers and tells the listeners.
        /// </summary>
        void ApplyScale()
        {
            // Only the spacer, back, figure and top layers get the scale; the other layers are
            // left as they are.
            foreach (var p in ScaledPanels)
            {
                p.Scale = mScale;
            }
            // Listeners run after the layers hold the new scale, and the selection is updated last
            // so it works against that scale.
            ScaleChanged?.Invoke(this, new SCCanvasEventArgs(this));
            Owner?.MessageCenter?.Send(new CanvasMessage_ScaleChanged());
            Owner?.SelectionManager?.Update();
        }

        /// <inheritdoc/>
        public bool Capturing { get; set; }

        /// <inheritdoc/>
        public bool IsGridSnap { get; set; }

        /// <inheritdoc/>
        public bool NeedAdjustPosition { get; set; }

        /// <inheritdoc/>
        public bool ScrollEnabled
        {
            // Without a scroll view, scrolling reads as off and setting it does nothing.
            get { return ScrollView?.Enabled ?? false; }
            set
            {
                if (ScrollView != null)
                {
                    ScrollView.Enabled = value;
                }
            }
        }

        /// <inheritdoc/>
        public long PathPointCreatorFillColor { get; set; } = 0xFFFFFFFF;

        /// <inheritdoc/>
        public bool GridVisible { get => CanvasBack.GridVisible; set => CanvasBack.GridVisible = value; }
        /// <inheritdoc/>
        public bool CutAreaVisible { get => CanvasBack.CutAreaVisible; set => CanvasBack.CutAreaVisible = value; }
        /// <inheritdoc/>
        public bool AlignMarkVisible { get => CanvasBack.AlignMarkVisible; set => CanvasBack.AlignMarkVisible = value; }
        /// <inheritdoc/>
        public bool AlignMarkActuallyVisible => CanvasBack.AlignMarkActuallyVisible;
        /// <inheritdoc/>
        public bool BorderVisible { get => CanvasBack.BorderVisible; set => CanvasBack.BorderVisible = value; }
        /// <inheritdoc/>
        public long BorderColor { get => CanvasBack.BorderColor; set => CanvasBack.BorderColor = value; }
        /// <inheritdoc/>
        public CanvasBackLineType BorderType { get => CanvasBack.BorderType; set => CanvasBack.BorderType = value; }
        /// <inheritdoc/>
        public CanvasBackLineType GridType { get => CanvasBack.GridType; set => CanvasBack.GridType = value; }
        /// <inheritdoc/>
        public bool MatVisible { get => CanvasBack.MatVisible; set => CanvasBack.MatVisible = value; }
        /// <inheritdoc/>
        public double GridSize => CanvasBack.GridSize;
        /// <inheritdoc/>
        public UnitConverter.Unit GridSizeUnit { get => CanvasBack.GridSizeUnit; set => CanvasBack.GridSizeUnit = value; }
        /// <inheritdoc/>
        public long GridColor { get => CanvasBack.GridColor; set => CanvasBack.GridColor = value; }
        /// <inheritdoc/>
        public long BackColor { get => CanvasBack.BackColor; set => CanvasBack.BackColor = value; }
        /// <inheritdoc/>
        public bool RulerVisible { get => CanvasBack.RulerVisible; set => CanvasBack.RulerVisible = value; }
        /// <inheritdoc/>
        public UnitConverter.Unit RulerUnit { get => CanvasBack.RulerUnit; set => CanvasBack.RulerUnit = value; }
        /// <inheritdoc/>
        public int RulerScale { get => CanvasBack.RulerScale; set => CanvasBack.RulerScale = value; }

        /// <inheritdoc/>
        public void SetGridSize(double size, UnitConverter.Unit unit)
        {
            CanvasBack.SetGridSize(size, unit);
        }

        /// <inheritdoc/>
        public Rect WorkArea => CanvasBack.WorkArea;

        /// <inheritdoc/>
        public Rect CanvasArea => CanvasBack.CanvasArea;

        /// <summary>
        /// The sheet's top-left in object coordinates: a mat manager puts the machine origin, the
        /// top-left of the cut area, at 0.
        /// </summary>
        DoublePoint SheetOrigin
        {
            get
            {
                var info = CanvasBack.CurrentSizeInfo;
                // For a mat manager the origin moves left and up by the margins: a left margin of
                // 10 mm puts the sheet's left edge at minus MMToSC(10), so the cut area starts at
                // 0.
                if (Owner != null && Owner.IsMatManager)
                {
                    return new DoublePoint(-UnitConverter.MMToSC(info.MarginLeft), -UnitConverter.MMToSC(info.MarginTop));
                }
                return new DoublePoint(0, 0);
            }
        }

        /// <summary>
        /// The cut area of the current sheet in object coordinates.
        /// </summary>
        Rect WorkAreaRect
        {
            get
            {
                var info = CanvasBack.CurrentSizeInfo;
                var origin = SheetOrigin;
                // Adding the margin back to the origin makes the cut area start at 0 for a mat
                // manager and at the margins otherwise; its size is the sheet's Width and Height
                // converted from millimetres.
                return new Rect(origin.X + UnitConverter.MMToSC(info.MarginLeft), origin.Y + UnitConverter.MMToSC(info.MarginTop),
                    UnitConverter.MMToSC(info.Width), UnitConverter.MMToSC(info.Height));
            }
        }

        /// <inheritdoc/>
        public IList<Rect> AlignMarkAreas
        {
            get
            {
                var info = CanvasBack.CurrentSizeInfo;
                var origin = SheetOrigin;
                // The mark areas are computed on the full sheet size and then shifted by the sheet
                // origin into object coordinates.
                return AlignMarkInfo.GetAreas(UnitConverter.MMToSC(info.AllWidth), UnitConverter.MMToSC(info.AllHeight))
                    .Select(r => new Rect(r.Left + origin.X, r.Top + origin.Y, r.Width, r.Height)).ToList();
            }
        }

        /// <inheritdoc/>
        public Rect AlignMarkOffsetRect
        {
            get
            {
                // How far each mark area reaches into the cut area from its side.
                var work = WorkAreaRect;
                var areas = AlignMarkAreas;
                // Area 0 is read as the top-left mark and area 2 as the bottom-right, so at least
                // three areas are needed. A mark ending at 15 with the cut area starting at 10
                // gives a left inset of 5; a mark that stops short of the cut area gives 0.
                double left = Math.Max(0, areas[0].Right - work.Left);
                double top = Math.Max(0, areas[0].Bottom - work.Top);
                double right = Math.Max(0, work.Right - areas[2].Left);
                double bottom = Math.Max(0, work.Bottom - areas[2].Top);
                // The rectangle carries four insets, one per side, not a position and size.
                var rect = new Rect();
                rect.Left = left;
                rect.Top = top;
                rect.Right = right;
                rect.Bottom = bottom;
                return rect;
            }
        }

        /// <summary>
        /// The cut area as a closed outline; while the align marks show, the corners they cover
        /// are notched out.
        /// </summary>
        public PathSegmentCollection WorkAreaGeometry
        {
            get
            {
                var work = WorkAreaRect;
                // Without visible marks the outline is just the cut area rectangle.
                if (!AlignMarkActuallyVisible)
                {
                    return PathSegmentCollection.FromRect(work);
                }
                var o = AlignMarkOffsetRect;
                double l = work.Left, t = work.Top, r = work.Right, b = work.Bottom;
                // Twelve points run clockwise from the top edge; at each corner the outline steps
                // in by that side's insets, cutting a rectangular notch. With all insets 0 the
                // notch points fall on the corners and the outline matches the plain rectangle.
                var points = new[]
                {
                    new DoublePoint(l + o.Left, t), new DoublePoint(r - o.Right, t),
                    new DoublePoint(r - o.Right, t + o.Top), new DoublePoint(r, t + o.Top),
                    new DoublePoint(r, b - o.Bottom), new DoublePoint(r - o.Right, b - o.Bottom),
                    new DoublePoint(r - o.Right, b), new DoublePoint(l + o.Left, b),
                    new DoublePoint(l + o.Left, b - o.Bottom), new DoublePoint(l, b - o.Bottom),
                    new DoublePoint(l, t + o.Top), new DoublePoint(l + o.Left, t + o.Top),
                };
                return PathSegmentCollection.FromPoints(points, true);
            }
        }

        /// <inheritdoc/>
        public DoublePoint OriginForAdd => CanvasBack.WorkAreaFromCanvasOrigin.TopLeft;

        /// <inheritdoc/>
        public bool IsInitalizedViewMargin { get; private set; }

        /// <inheritdoc/>
        public void SetViewMargin(double x, double y, UnitConverter.Unit unit)
        {
            // Stored in canvas units; IsInitalizedViewMargin turns true on the first call and
            // stays true.
            mViewMargin = new DoubleSize(UnitConverter.ToSC(x, unit), UnitConverter.ToSC(y, unit));
            IsInitalizedViewMargin = true;
        }

        /// <inheritdoc/>
        public void AddMat(CanvasMatType type, string filename, string resourceName)
        {
            CanvasBack.AddMat(type, filename, resourceName);
        }

        /// <inheritdoc/>
        public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit)
        {
            CanvasBack.AddMat(type, filename, resourceName, marginX, marginY, unit);
        }

        /// <inheritdoc/>
        public void SetCanvasType(CanvasMatType type)
        {
            // Uses the last free size stored by SetCanvasTypeFreeSize, then shows every layer.
            CanvasBack.CreateBackFactors(type, mFreeSize);
            Show();
        }

        /// <summary>
        /// The size is kept in millimetres, the unit of the sheet definitions.
        /// </summary>
        public void SetCanvasTypeFreeSize(CanvasMatType type, double width, double height, UnitConverter.Unit unit)
        {
            // Stored before SetCanvasType so the back canvas receives this size.
            mFreeSize = new DoubleSize(UnitConverter.ToMM(width, unit), UnitConverter.ToMM(height, unit));
            SetCanvasType(type);
        }

        /// <inheritdoc/>
        public void CalcScaleForMat(double marginX, double marginY, UnitConverter.Unit unit)
        {
            // The mat's back image size is preferred; when either side is zero or less, the mat
            // size is used instead.
            var size = CanvasBack.GetMatBackSize(Type);
            if (size.W <= 0 || size.H <= 0)
            {
                size = CanvasBack.GetMatSize(Type);
            }
            FitSize(size, marginX, marginY, unit);
        }

        /// <inheritdoc/>
        public void CalcScaleForArtboard(double marginX, double marginY, UnitConverter.Unit unit)
        {
            // CanvasArea may be null, in which case the cut area is fitted.
            var area = CanvasArea ?? WorkAreaRect;
            FitSize(new DoubleSize(area.Width, area.Height), marginX, marginY, unit);
        }

        /// <summary>
        /// Picks the zoom at which the size plus the margin on each side fills the visible area on
        /// its tighter axis.
        /// </summary>
        void FitSize(DoubleSize size, double marginX, double marginY, UnitConverter.Unit unit)
        {
            if (ScrollView == null)
            {
                return;
            }
            // The margin is added on both sides: a 300 by 200 size with a 10 unit margin becomes
            // 320 by 220; in a 640 by 440 work area both ratios are 2, so Scale becomes 2 before
            // the percent clamp.
            double w = size.W + UnitConverter.ToSC(marginX, unit) * 2;
            double h = size.H + UnitConverter.ToSC(marginY, unit) * 2;
            // Empty sizes or a view with no laid-out area return without changing the zoom, which
            // also keeps the divisions below from dividing by zero.
            if (w <= 0 || h <= 0 || ScrollView.PhysicalWorkAreaWidth <= 0 || ScrollView.PhysicalWorkAreaHeight <= 0)
            {
                return;
            }
            Scale = Math.Min(ScrollView.PhysicalWorkAreaWidth / w, ScrollView.PhysicalWorkAreaHeight / h);
        }

        /// <inheritdoc/>
        public void ZoomToDisplayAllShapes()
        {
            Rect bounds = null;
            // Only objects with a frame and a parent layer count; their rotated bounds are merged
            // into one rectangle.
            Owner.GetAllObjects(obj =>
            {
                var r = obj.ObjFrame?.RotatedBounds.Rect;
                if (r != null && obj.ParentLayer != null)
                {
                    bounds = bounds == null ? r : Rect.Union(bounds, r);
                }
            });
            // With no such object, the cut area is fitted.
            ZoomToRect(bounds ?? WorkAreaRect);
        }

        /// <inheritdoc/>
        public void ZoomToRect(Rect bounds)
        {
            if (bounds == null)
            {
                return;
            }
            // The start and end messages bracket the zoom and the scroll, so receivers can treat
            // them as one step.
            Owner?.MessageCenter?.Send(new CanvasMessage_ZoomStart());
            FitSize(new DoubleSize(bounds.Width, bounds.Height), 0, 0, UnitConverter.Unit.sc);
            // The center is converted with the new scale set by FitSize just above, so these two
            // lines must stay in this order.
            var center = ConvertPointToSelect(new DoublePoint(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2));
            // ScrollToCenter takes an offset from the canvas center: with a canvas 1000 units wide
            // at scale 2 and a target center x of 300, it gets 600 minus 1000, that is -400.
            ScrollView?.ScrollToCenter(center.X - (CanvasView.Width * mScale) / 2, center.Y - (CanvasView.Height * mScale) / 2);
            Owner?.MessageCenter?.Send(new CanvasMessage_ZoomEnd());
        }

        /// <inheritdoc/>
        public void ZoomToCurrent()
        {
            // Pushes the current scale even when unchanged, which the ScalePercent setter would
            // skip, then refreshes the ruler.
            ApplyScale();
            CanvasBack.ChangedForRuler();
        }

        /// <inheritdoc/>
        public DoublePoint ConvertPointToSelect(DoublePoint point)
        {
            // Canvas units to pixels of the selection layer: at scale 2 the point (10, 5) becomes
            // (20, 10).
            return new DoublePoint(point.X * mScale, point.Y * mScale);
        }

        /// <inheritdoc/>
        public int Add(IFigure figure)
        {
            // Returns the figure layer's position for the figure, or -1 when it cannot be added.
            return CanvasView.Add(figure);
        }

        /// <inheritdoc/>
        public void Remove(IFigure figure)
        {
            // Null figures are ignored.
            if (figure != null)
            {
                CanvasView.Remove(figure);
            }
        }

        /// <inheritdoc/>
        public void Clear()
        {
            CanvasView.Clear();
        }

        /// <inheritdoc/>
        public void BeginUpdate()
        {
            mUpdateCount++;
        }

        /// <summary>
        /// The last EndUpdate lays the figure layer out once.
        /// </summary>
        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate leaves the count at zero and updates
            // nothing; after two BeginUpdate calls only the second EndUpdate updates.
            if (mUpdateCount > 0 && --mUpdateCount == 0)
            {
                CanvasView.Update();
            }
        }

        /// <inheritdoc/>
        public void Show()
        {
            // Null layers are skipped; the ruler is included.
            foreach (var p in Panels)
            {
                p.Show();
            }
        }

        /// <inheritdoc/>
        public void Hide()
        {
            foreach (var p in Panels)
            {
                p.Hide();
            }
        }

        /// <summary>
        /// A tool change is passed to the scroll view, which updates the hover and drag behaviour
        /// of the layers.
        /// </summary>
        public void SetToolModeChangedReceiver()
        {
            // Owner and its message center must be set before this call; the scroll view is looked
            // up each time a message arrives.
            Owner.MessageCenter.AddReceiver(msg => ScrollView?.ToolModeChanged(), (int)SCMessageType.Tool_Changed);
        }

        /// <inheritdoc/>
        public void ClearImage()
        {
            CanvasBack.ClearImage();
        }

        /// <inheritdoc/>
        public void AddFreeForm(IFreeForm freeForm, IGroup group)
        {
            // Handled entirely by the owner's object implementation.
            Owner.SCObjectImpl.AddFreeFormToCanvas(freeForm, group);
        }

        /// <inheritdoc/>
        public void AddFreeForm(IFreeForm freeForm, double x, double y, IGroup group, bool select)
        {
            // The position is in canvas units.
            Owner.SCObjectImpl.AddFreeFormToCanvas(freeForm, x, y, UnitConverter.Unit.sc, group, select);
        }

        /// <summary>
        /// Each form keeps its place relative to the others; the set's top-left goes to the cut
        /// area's top-left plus (x, y).
        /// </summary>
        public void AddFreeFormToWorkArea(IFreeForm[] freeForms, IGroup group, double x, double y)
        {
            Owner.SCObjectImpl.AddFreeFormToCanvasWorkArea(freeForms, group, x, y);
        }

        public void ChangeInkCanvasMode(ImageTrace.ImageTraceUtils.InkCanvasMode mode, int drawWidth, int drawHeight, string drawColor)
        {
            // Passes the mode, drawing size and colour straight to the back canvas.
            CanvasBack.ChangeInkCanvasMode(mode, drawWidth, drawHeight, drawColor);
        }
    }
}
