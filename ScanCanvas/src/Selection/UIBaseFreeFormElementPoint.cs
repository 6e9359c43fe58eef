/*
 * Base for an on-screen handle that stands for one point of a free-form figure. It keeps the
 * relations that tie the handle to path segments. It reports the point's position with the form's
 * rotation applied and moves the point, with its related points, through the free form.
 * Select-tool mouse events are forwarded to the owning element. Subclasses draw the handle, set
 * its cursor and show selection.
 */
using System.Collections.Generic;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using UnitConverter = ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseFreeFormElementPoint : IUIFreeFormElementPoint
    {
        protected static readonly long PathStroke = ElementPointColor.PATH_STROKE;
        protected static readonly long FillStroke = ElementPointColor.FILL_STROKE;

        /// <summary>
        /// The relations this handle stands for; the first entry of Segments.Points supplies the
        /// displayed coordinate.
        /// </summary>
        public FreeFormPointRelationList Segments { get; } = new FreeFormPointRelationList();
        /// <summary>
        /// Extra relations that MoveBy moves together with Segments.Points.
        /// </summary>
        public HashSet<FreeFormPointRelation> RelationPoints { get; } = new HashSet<FreeFormPointRelation>();
        /// <summary>
        /// Passed to MovePointBy as the second set only while Frame.IsControlPointLink is true;
        /// otherwise an empty set goes in its place.
        /// </summary>
        public HashSet<FreeFormPointRelation> OppositePoints { get; } = new HashSet<FreeFormPointRelation>();
        /// <summary>
        /// Filled by the control line constructor, which adds each line to both of its end points.
        /// </summary>
        public IList<IUIFreeFormBezierControlLine> Lines { get; } = new List<IUIFreeFormBezierControlLine>();
        public abstract bool IsVisible { set; }
        public abstract void SetSelected(bool isSelected);
        public abstract void Update();
        protected abstract void SetCursor(bool global);
        protected abstract void ClearCursor();
        protected IUIFreeFormElementFrame Frame { get; }
        public IFreeForm FreeForm { get; }
        public PathSegmentCollection Figure { get; }

        /// <summary>
        /// True as soon as one relation is a control point start or end; an empty Segments yields
        /// false.
        /// </summary>
        public bool IsControlPoint
        {
            get
            {
                foreach (FreeFormPointRelation segment in Segments)
                {
                    var kind = segment.Kind;
                    if (kind == FreeFormPointRelation.PointKind.ControlPointStart || kind == FreeFormPointRelation.PointKind.ControlPointEnd)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Needs at least one entry in Segments.Points. With a non-zero form angle the point is
        /// rotated about the centre of the form's frame; at angle 0 the raw coordinate is returned
        /// unchanged.
        /// </summary>
        public DoublePoint Coordinate
        {
            get
            {
                DoublePoint p = Segments.Points[0].GetCoordinate();
                if (FreeForm.Angle != 0)
                {
                    DoublePoint center = FreeForm.ObjFrame.GetCenterPoint();
                    p = p.RotateAround(FreeForm.Angle, center);
                }
                return p;
            }
        }

        public virtual bool IsSelected { get { return false; } }

        public UIBaseFreeFormElementPoint(IUIFreeFormElementFrame frame, IFreeForm form, PathSegmentCollection figure)
        {
            Frame = frame;
            FreeForm = form;
            Figure = figure;
        }

        /// <summary>
        /// Offsets are first converted from the given unit with UnitConverter.ToSC. A new list is
        /// built from Segments.Points so that AddRange of RelationPoints leaves Segments itself
        /// untouched.
        /// </summary>
        public void MoveBy(double dx, double dy, UnitConverter.Unit unit)
        {
            dx = UnitConverter.ToSC(dx, unit);
            dy = UnitConverter.ToSC(dy, unit);
            var p = new List<FreeFormPointRelation>(Segments.Points);
            p.AddRange(RelationPoints);
            HashSet<FreeFormPointRelation> cpoints = Frame.IsControlPointLink ? OppositePoints : new HashSet<FreeFormPointRelation>();
            FreeForm.MovePointBy(dx, dy, p, cpoints);
        }

        /// <summary>
        /// Coordinate mapped into selection-layer coordinates by the canvas manager, so it already
        /// includes any rotation.
        /// </summary>
        public DoublePoint Point { get { return FreeForm.Manager.CanvasManager.ConvertPointToSelect(Coordinate); } }

        /// <summary>
        /// Returns the segment of the first relation that is a line end, curve end or control point
        /// start or end. Other kinds are skipped, and null comes back when none match.
        /// </summary>
        public IFreeFormSegment GetSelectionSegment()
        {
            foreach (FreeFormPointRelation psr in Segments)
            {
                FreeFormPointRelation.PointKind kind = psr.Kind;
                if (kind == FreeFormPointRelation.PointKind.LineEnd ||
                    kind == FreeFormPointRelation.PointKind.CurveEnd ||
                    kind == FreeFormPointRelation.PointKind.ControlPointStart ||
                    kind == FreeFormPointRelation.PointKind.ControlPointEnd)
                {
                    return psr.Segment;
                }
            }
            return null;
        }

        /// <summary>
        /// Each press handler does nothing and returns false unless the select tool is active; true
        /// tells the caller the event was taken. A left press also sets the cursor with global
        /// true, while hovering sets it with false.
        /// </summary>
        protected bool OnMouseDown(object sender, SCElementPointMouseEventArgs e)
        {
            if (!FreeForm.Manager.ToolManager.ToolIsSelect)
                return false;
            FreeForm.Element.OnElementPointMouseDown(sender, e);
            SetCursor(true);
            return true;
        }

        protected bool OnMouseRightButtonDown(object sender, SCElementPointMouseEventArgs e)
        {
            if (!FreeForm.Manager.ToolManager.ToolIsSelect)
                return false;
            FreeForm.Element.OnElementPointMouseRightButtonDown(sender, e);
            return true;
        }

        protected bool OnMouseRightButtonUp(object sender, SCElementPointMouseEventArgs e)
        {
            if (!FreeForm.Manager.ToolManager.ToolIsSelect)
                return false;
            FreeForm.Element.OnElementPointMouseRightButtonUp(sender, e);
            return true;
        }

        protected bool OnMouseEnter()
        {
            SetCursor(false);
            return true;
        }

        /// <summary>
        /// Leave clears the cursor and returns false, where enter returns true.
        /// </summary>
        protected bool OnMouseLeave()
        {
            ClearCursor();
            return false;
        }
    }

    /// <summary>
    /// Colour constants for point handles; the element and control point sets hold the same two
    /// values.
    /// </summary>
    public static class ElementPointColor
    {
        public static readonly long PATH_STROKE = 0xFF0000FF;
        public static readonly long FILL_STROKE = 0xFFFFFFFF;
    }
    public static class ControlPointColor
    {
        public static readonly long PATH_STROKE = 0xFF0000FF;
        public static readonly long FILL_STROKE = 0xFFFFFFFF;
    }
    public static class SelectedColor
    {
        public static readonly long PATH_STROKE = 0xFF00FFFF;
        public static readonly long FILL_STROKE = 0xFF00FFFF;
    }
}
