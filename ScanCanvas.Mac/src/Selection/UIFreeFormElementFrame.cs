/*
 * Builds and drives the macOS pieces of a free-form edit frame. The base class decides which
 * handles, control lines and segment lines exist, and the Init overrides here create the concrete
 * shapes for them. Draw paints every piece at a given origin, and FindElement turns a canvas point
 * into the element under it for mouse routing. SetCursor and ResetCursor register or drop a cursor
 * for this frame's canvas. The outline line and the add-point marker take part in drawing and hit
 * testing only when the canvas manager is an ImageTraceManager.
 */
using ScanCanvas.Figure;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;
using System.Linq;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の線と点を管理するクラスです。
    /// </summary>
    public class UIFreeFormElementFrame : UIBaseFreeFormElementFrame
    {
        /// <summary>
        /// Refreshes the cursor of the figure being edited as soon as the frame exists.
        /// </summary>
        public UIFreeFormElementFrame(IFreeForm freeForm, Canvas.ISelectionCanvasContainer canvas) : base(freeForm, canvas)
        {
            UpdateFreeFormCursor();
        }
        private void UpdateFreeFormCursor()
        {
            (FreeForm.Figure as SCUIElements.SCUIElement).SetCursor();
        }

        /// <summary>
        /// Assigns the cursor through the global mouse, keyed by this frame's Canvas, so
        /// ResetCursor can remove exactly this assignment.
        /// </summary>
        public void SetCursor(InputDevices.CursorTypes type = InputDevices.CursorTypes.Ellipsis)
        {
            Global.InputDevices.Mouse.UserCursor.Assign(type, Canvas);
        }

        public void ResetCursor()
        {
            Global.InputDevices.Mouse.UserCursor.Unassign(Canvas);
        }

        /// <summary>
        /// Paint order sets stacking. Control lines and selected segment lines come first, then the
        /// trace-only outline and add marker, and points last so the handles cover the lines.
        /// </summary>
        public void Draw(DoublePoint origin)
        {
            foreach (IUIFreeFormBezierControlLine path in ControlLines)
            {

                (path as UIFreeFormBezierControlLine).Draw(origin);
            }

            foreach (IUIFreeFormSelectedLine path in SelectedLines.Items)
            {
                (path as UIFreeFormSelectedLine).Draw(origin);
            }
            if (Canvas.Owner.Owner is ImageTraceManager)
            {
                (Line as INativeShapeOwner).Draw(origin);
                (AddPoint as INativeShapeOwner).Draw(origin);
            }

            foreach (IUIFreeFormElementPoint path in Points)
            {
                (path as UIFreeFormElementPoint).Draw(origin);
            }
        }

        internal IUISelectionElementHavingMouseEvent FindElement(DoublePoint point)
        {
            // Moves the point into frame coordinates by subtracting the canvas origin before any
            // hit test.
            point.SubXY((Canvas as Canvas.SelectionCanvasContainer).GetOrigin());
            // Only UIFreeFormElementPoint instances are tested; both handle kinds qualify.
            var points = Points.OfType<UIFreeFormElementPoint>();

            IUISelectionElementHavingMouseEvent ret = null;

            // Picks the point drawn on top when points overlap. Draw paints the points in list
            // order whatever the manager's stacking order, so the last one hit is on top.
            if (FreeForm.Manager.TopIsLast)
            {
                ret = points.LastOrDefault(p => p.ContainsPoint(point));
            }
            else
            {
                ret = points.LastOrDefault(p => p.ContainsPoint(point));
            }

            // Points win over the outline. The line is tested only when no point was hit, and only
            // under an ImageTraceManager; otherwise a null result means nothing was hit.
            if (ret == null && Canvas.Owner.Owner is ImageTraceManager)
            {
                UIFreeFormElementLines line = Line as UIFreeFormElementLines;
                if (line.ContainsPoint(point))
                {
                    return line;
                }
            }

            return ret;

        }

        /// <summary>
        /// Start/end handles are ellipses and control handles are rectangles, so the two kinds look
        /// different on screen.
        /// </summary>
        protected override IUIFreeFormElementStartEndPoint InitStartEndPoint(PathSegmentCollection figure)
        {
            return new UIFreeFormElementStartEndPoint(new Ellipse(), this, FreeForm, figure);
        }
        protected override IUIFreeFormElementControlPoint InitControlPoint(PathSegmentCollection figure)
        {
            return new UIFreeFormElementControlPoint(new Rectangle(), this, FreeForm, figure);
        }
        protected override IUIFreeFormBezierControlLine InitControlLine(IUIFreeFormElementStartEndPoint end, IUIFreeFormElementControlPoint ctrl)
        {
            return new UIFreeFormBezierControlLine(new SCUIElements.Line(), end, ctrl);
        }
        /// <summary>
        /// Canvas may be null here, in which case the selected line receives a null manager.
        /// </summary>
        protected override IUIFreeFormSelectedLine InitSelectedLine(PathSegmentCollection figure, IFreeFormSegment segment)
        {
            return new UIFreeFormSelectedLine(new SCUIElements.Line(), Canvas?.Owner, figure, segment);
        }
        /// <summary>
        /// The outline shape starts empty; its geometry arrives later through InnerUpdate.
        /// </summary>
        protected override UIBaseFreeFormElementLines InitElementLine()
        {
            return new UIFreeFormElementLines(new Shape(), this, FreeForm);
        }
        protected override UIBaseFreeFormElementAddPoint InitElementAddPoint()
        {
            return new UIFreeFormElementAddPoint(Canvas);
        }
    }
}
