/*
 * Base for the selection frame around a canvas object: the outline, resize points, move area,
 * rotation handle and path-fitting handle. The constructor runs the subclass's InitPath to create
 * these parts and then adds the frame to the canvas. Update rebuilds a SelectionFrameCoordinate
 * from the object's bounds and angle, already in selection coordinates, and places every part from
 * it. It skips the work when nothing has moved. FramePosition records the last drawn angle and
 * bounds for that check.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionFrame : IUISelectionFrame
    {
        protected IScanCanvasObject SCObject { get; }
        protected IUISelectionLine Line { get; set; }

        /// <summary>
        /// Keyed by handle position; the visibility getters read fixed keys, so InitPath must fill
        /// at least TopLeft, CenterLeft and TopCenter before they are used.
        /// </summary>
        public Dictionary<PointPosition, IUISelectionPoint> Points { get; private set; }
        protected IUISelectionRotationPoint RotationPoint { get; set; }
        protected IUISelectionRotationLine RotationLine { get; set; }
        protected IUISelectionMovePoint MovePoint { get; set; }
        protected IUISelectionMoveBorder MoveBorder { get; set; }
        protected IUISelectionPathFittingPoint PathFittingPoint { get; set; }
        protected abstract void InitPath();

        public ISelectionCanvasContainer Canvas { get; }

        public RotatedRect RotatedRect
        {
            get
            {
                var angle = SCObject.GetAngleWithGroup();
                return new RotatedRect(SCObject.GetBoundsWithGroup(), angle);
            }
        }

        public bool IsLimitedSize { get; set;}

        /// <summary>
        /// The getter reports only the TopLeft point, while the setter changes every point in the
        /// dictionary.
        /// </summary>
        public bool PointIsVisible
        {
            get { return Points[PointPosition.TopLeft].IsVisible; }
            set
            {
                foreach (var p in Points.Values)
                {
                    p.IsVisible = value;
                }
            }
        }

        public bool XPointIsVisible
        {
            get { return Points[PointPosition.CenterLeft].IsVisible; }
            set { Points[PointPosition.CenterLeft].IsVisible = value; Points[PointPosition.CenterRight].IsVisible = value; }
        }

        public bool YPointIsVisible
        {
            get { return Points[PointPosition.TopCenter].IsVisible; }
            set { Points[PointPosition.TopCenter].IsVisible = value; Points[PointPosition.BottomCenter].IsVisible = value; }
        }

        /// <summary>
        /// Reads the same TopLeft point as PointIsVisible but sets only the four corners.
        /// </summary>
        public bool XYPointIsVisible
        {
            get { return Points[PointPosition.TopLeft].IsVisible; }
            set
            {
                Points[PointPosition.TopLeft].IsVisible = value;
                Points[PointPosition.TopRight].IsVisible = value;
                Points[PointPosition.BottomLeft].IsVisible = value;
                Points[PointPosition.BottomRight].IsVisible = value;
            }
        }

        public bool MoveAreaIsVisible
        {
            get { return MovePoint.IsVisible; }
            set { MovePoint.IsVisible = value; MoveBorder.IsVisible = value; }
        }

        public bool RotationPointIsVisible
        {
            get { return RotationPoint.IsVisible; }
            set { RotationPoint.IsVisible = value; RotationLine.IsVisible = value; }
        }

        /// <summary>
        /// Unlike the other parts, this visibility also forces Update to redraw on every call.
        /// </summary>
        public bool PathFittingPointIsVisible
        {
            get
            {
                return PathFittingPoint.IsVisible;
            }

            set
            {
                PathFittingPoint.IsVisible = value;
            }
        }

        public DoubleRange RangeOfMaxSize { get; set; } = DoubleRange.Max;
        public DoubleSize RangeOfMinSize { get; set; } = new DoubleSize(1, 1);


        /// <summary>
        /// InitPath is called from this base constructor, so the subclass override runs before the
        /// subclass constructor body. Fields set only in that body are not yet assigned inside
        /// InitPath.
        /// </summary>
        protected UIBaseSelectionFrame(IScanCanvasObject scObject, ISelectionCanvasContainer canvas)
        {
            SCObject = scObject;
            Canvas = canvas;

            Points = new Dictionary<PointPosition, IUISelectionPoint>();

            InitPath();

            Canvas.Add(this);
        }

        /// <summary>
        /// Null until the first Update, which makes FramePosition.IsChanged return true and forces
        /// the first draw.
        /// </summary>
        private FramePosition mOldFramePosition;

        public void Remove()
        {
            Canvas.Remove(this);
        }
        public void Hide()
        {
            PointIsVisible = false;
            MoveAreaIsVisible = false;
            RotationPointIsVisible = false;
            PathFittingPointIsVisible = false;

            Line.IsVisible = false;
        }
        /// <summary>
        /// The outline is shown in both cases; with lineOnly true every handle is hidden.
        /// </summary>
        public void Show(bool lineOnly)
        {
            PointIsVisible = !lineOnly;
            MoveAreaIsVisible = !lineOnly;
            RotationPointIsVisible = !lineOnly;
            PathFittingPointIsVisible = !lineOnly;

            Line.IsVisible = true;
        }
        /// <summary>
        /// The path-fitting handle's position comes from the text object rather than from the
        /// frame, so while it is visible Update redraws even when angle and bounds are unchanged.
        /// </summary>
        public virtual void Update()
        {
            SelectionFrameCoordinate coord = new SelectionFrameCoordinate(SCObject);
            FramePosition framepos = new FramePosition(coord.Angle, coord.Bounds);

            if (!framepos.IsChanged(mOldFramePosition) && !PathFittingPointIsVisible)
                return;

            mOldFramePosition = framepos;

            // Each of the two shapes gets its own clone of the cached geometry, so neither shares
            // a path object with the other.
            Line.Data = coord.GetLinePath();
            MoveBorder.Data = coord.GetLinePath();

            foreach (var sp in Points)
            {
                sp.Value.Center = coord.GetSelectionPoint(sp.Key);
            }

            MovePoint.Center = coord.GetMovePoint();
            RotationPoint.Center = coord.GetRotationPointCenter();
            // The rotation line runs from the rotation handle down to the top-centre resize point.
            RotationLine.SetPoint(coord.GetRotationPointCenter(), coord.GetSelectionPoint(PointPosition.TopCenter));

            PathFittingPoint.SetPositionAndAngle(coord.GetPathFittingPositionAndAngle());
        }
    }




    /// <summary>
    /// Computes the positions of the frame parts for one object, in selection coordinates, from its
    /// group-aware bounds and angle.
    /// </summary>
    public class SelectionFrameCoordinate
    {
        private PathGeometry geometry;
        public const int RotationPointTop = -20;

        public Rect Bounds { get; }
        public double Angle { get; }

        public IScanCanvasObject SCObject { get; }

        /// <summary>
        /// The rotated outline is built on first use and cached for the remaining calls on this
        /// instance.
        /// </summary>
        PathGeometry Geometry => geometry ?? (geometry = BaseFrame.GetPathGeometry(Bounds, Angle));
        public SelectionFrameCoordinate(IScanCanvasObject obj){
            SCObject = obj;
            Angle = SCObject.GetAngleWithGroup();
            Rect r = SCObject.GetBoundsWithGroup();
            // Only the two corners are converted, so Bounds stays an axis-aligned rectangle; the
            // angle is applied later by the geometry.
            Bounds = new Rect(Convert(r.TopLeft), Convert(r.BottomRight));
        }

        private Func<DoublePoint, DoublePoint> Convert => SCObject.Manager.CanvasManager.ConvertPointToSelect;

        public PathGeometry GetLinePath()
        {
            return Geometry.Clone();
        }

        public DoublePoint GetSelectionPoint(PointPosition pos)
        {
            return BaseFrame.GetRotatedBounds(Geometry).GetPoint(pos);
        }

        public DoublePoint GetMovePoint()
        {
            return BaseFrame.GetRotatedBounds(Geometry).Center;
        }

        /// <summary>
        /// Offsets the unrotated top centre by RotationPointTop on Y and then rotates it about the
        /// bounds centre. For example, bounds (0,0)-(100,50) at angle 0 give (50,-20).
        /// </summary>
        public DoublePoint GetRotationPointCenter()
        {
            var p = Bounds.TopCenter;
            p.AddXY(0, RotationPointTop);
            return p.RotateAround(Angle, Bounds.CenterPoint);
        }

        /// <summary>
        /// Returns null when the text object has no path-fitting parameters, when its handle is
        /// hidden, or when it has no origin. Otherwise the position is converted to selection
        /// coordinates and the angle is passed through unchanged.
        /// </summary>
        public Tuple<DoublePoint, Angle> GetPathFittingPositionAndAngle()
        {
            var result = SCObject.Manager.TextObjectImpl.GetPathFittingParam(SCObject);
            if (result == null)
                return null;
            if (!result.HandleVisible)
                return null;
            Tuple<DoublePoint, Angle> info = result.GetOriginPointAndAngle();
            if (info == null)
                return null;
            return Tuple.Create(Convert(info.Item1), info.Item2);
        }
    }

    public class FramePosition
    {
        double angle;
        Rect bounds;
        public FramePosition(double angle, Rect bounds)
        {
            this.angle = angle;
            this.bounds = bounds;
        }

        /// <summary>
        /// A null old position always counts as changed. Otherwise the angle and the bounds are
        /// compared for exact equality, with no tolerance.
        /// </summary>
        public bool IsChanged(FramePosition oldPosition)
        {
            if (oldPosition == null)
            {
                return true;
            }

            return this.angle != oldPosition.angle || !Rect.Equals(this.bounds, oldPosition.bounds);
        }
    }
}
