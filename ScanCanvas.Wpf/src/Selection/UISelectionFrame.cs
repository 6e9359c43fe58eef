/*
 * Builds and exposes the on-canvas selection frame that surrounds a selected object. InitPath
 * creates one outline line, eight resize handles keyed by PointPosition, a rotation handle with
 * its connecting line, a move point, a move border and a path-fitting point. UIElements flattens
 * all of these into the WPF Path shapes that a canvas can host. The two static cursor helpers are
 * shared by every handle class below, so each handle sets and clears its cursor in the same way.
 */
using System.Collections.Generic;
using System.Linq;

using ScanCanvas.Geometry;
using ScanCanvas.Figure;
using ScanCanvas.Canvas;
using ScanCanvas.Structures;
using ScanCanvas.InputDevices;

namespace ScanCanvas.Selection
{
    public class UISelectionFrame : UIBaseSelectionFrame
    {
        public UISelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvas) 
            : base(scobject, canvas)
        {
        }

        /// <summary>
        /// Fills the frame's parts. There are only eight handles: the four corners and the four
        /// edge midpoints, with no centre entry. Each handle is given SCObject and its own position
        /// so that it can report which handle was used.
        /// </summary>
        protected override void InitPath()
        {
            this.Line = new UISelectionLine();
            
            this.Points.Add(PointPosition.TopLeft, 
                new UISelectionPoint(this.SCObject, PointPosition.TopLeft));
            this.Points.Add(PointPosition.TopCenter, 
                new UISelectionPoint(this.SCObject, PointPosition.TopCenter));
            this.Points.Add(PointPosition.TopRight, 
                new UISelectionPoint(this.SCObject, PointPosition.TopRight));
            this.Points.Add(PointPosition.CenterLeft, 
                new UISelectionPoint(this.SCObject, PointPosition.CenterLeft));
            this.Points.Add(PointPosition.BottomCenter, 
                new UISelectionPoint(this.SCObject, PointPosition.BottomCenter));
            this.Points.Add(PointPosition.CenterRight, 
                new UISelectionPoint(this.SCObject, PointPosition.CenterRight));
            this.Points.Add(PointPosition.BottomLeft, 
                new UISelectionPoint(this.SCObject, PointPosition.BottomLeft));
            this.Points.Add(PointPosition.BottomRight, 
                new UISelectionPoint(this.SCObject, PointPosition.BottomRight));

            this.RotationPoint = 
                new UISelectionRotationPoint(this.SCObject);
            this.RotationLine = 
                new UISelectionRotationLine();

            this.MovePoint = new UISelectionMovePoint(SCObject);
            this.MoveBorder = new UISelectionMoveBorder(SCObject);
            this.PathFittingPoint = new UISelectionPathFittingPoint(SCObject);
        }

        /// <summary>
        /// Order of the result: the line, move border, move point, rotation line and rotation
        /// point, then the handles in Points.Values order, then the path-fitting point. Union also
        /// drops any entry equal to one already yielded. The "as" cast gives null for any part
        /// whose NativeShape is not a WPF Path.
        /// </summary>
        public IEnumerable<System.Windows.Shapes.Path> UIElements
        {
            get
            {
                return new INativeShapeOwner[]{
                    this.Line,
                    this.MoveBorder,
                    this.MovePoint,
                    this.RotationLine,
                    this.RotationPoint
                }.Union(this.Points.Values)
                    .Union(
                new INativeShapeOwner[]{
                    this.PathFittingPoint
                })
                .Select(elem => elem.NativeShape as System.Windows.Shapes.Path);
            }
        } 

        /// <summary>
        /// Generic so that callers can pass either a CursorTypes value or a named cursor string, as
        /// the rotation handle does with "rotate_cursor". When global is true, the cursor is first
        /// set globally and is then also assigned to this shape.
        /// </summary>
        public static void SetCursor<T>(INativeShapeOwner shape, T cursor, bool global)
        {
            if(global) Global.UserCursor.SetGlobal(cursor);
            Global.UserCursor.Assign(cursor, shape.NativeShape, false);
        }

        /// <summary>
        /// Resets the mouse cursor to CursorTypes.None before removing the shape's own cursor
        /// assignment, so nothing set by SetCursor stays in effect.
        /// </summary>
        public static void ClearCursor(INativeShapeOwner shape)
        {
            Global.InputDevices.Mouse.Cursor = CursorTypes.None;
            Global.UserCursor.Unassign(shape.NativeShape);
        }
    }
}
