/*
 * The native selection frame around a canvas object, which builds, draws and hit-tests its parts.
 * The parts are the outline, eight resize handles, a rotation point and line, a move point, a move
 * border and a path-fitting point. ContainsPoint pairs the first visible part under the pointer
 * with this frame so mouse events can reach it. The parts call back into SetCursor and
 * ResetCursor.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Helpers;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using System.Linq;
using System.Collections.Generic;

namespace ScanCanvas.Selection
{
    public class UISelectionFrame : UIBaseSelectionFrame
    {
        public UISelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer)
		: base(scobject, canvasContainer)
        {            
        }

		public override void Update()
		{
			// After the base update, the owning canvas is redrawn through its
			// SelectionCanvasContainer type.
			base.Update();
			(Canvas as SelectionCanvasContainer).Draw();
		}

        protected override void InitPath()
        {
			Line = new UISelectionLine();
			Points.Add(PointPosition.LTop, new UISelectionPoint(this, SCObject, PointPosition.LTop));
			Points.Add(PointPosition.Left, new UISelectionPoint(this, SCObject, PointPosition.Left));
			Points.Add(PointPosition.LBottom, new UISelectionPoint(this, SCObject, PointPosition.LBottom));
			Points.Add(PointPosition.Bottom, new UISelectionPoint(this, SCObject, PointPosition.Bottom));
			Points.Add(PointPosition.RBottom, new UISelectionPoint(this, SCObject, PointPosition.RBottom));
			Points.Add(PointPosition.Right, new UISelectionPoint(this, SCObject, PointPosition.Right));
			Points.Add(PointPosition.RTop, new UISelectionPoint(this, SCObject, PointPosition.RTop));
			Points.Add(PointPosition.Top, new UISelectionPoint(this, SCObject, PointPosition.Top));
			RotationPoint = new UISelectionRotationPoint(this, SCObject);
			RotationLine = new UISelectionRotationLine();
			MovePoint = new UISelectionMovePoint(this, SCObject);
			MoveBorder = new UISelectionMoveBorder(this, SCObject);
			PathFittingPoint = new UISelectionPathFittingPoint(this, SCObject);
		}

		public void Draw(DoublePoint origin)
		{
			// Drawing order sets the stacking. Handles, the rotation point and the path-fitting
			// point are drawn last, so they sit above the outline and the move area.
			Line.Draw(origin);
			MovePoint.Draw(origin);
			MoveBorder.Draw(origin);
			RotationLine.Draw(origin);

			foreach (var i in Points.Values) i.Draw(origin);

			RotationPoint.Draw(origin);
			PathFittingPoint.Draw(origin);
		}

		IEnumerable<UISelectionFrameAndPoint> FrameAndPoints
		{
			get
			{
				// This order drives hit-testing: path-fitting point, rotation point, the eight
				// handles, then move point and move border. Union drops any duplicates.
				return new INativeShapeOwner[] { PathFittingPoint, RotationPoint }.Union(Points.Values)
				.Union(new INativeShapeOwner[] { MovePoint, MoveBorder })
				.Select(p => new UISelectionFrameAndPoint(this, p as IUISelectionPointHavingMouseEvent));
			}
		}

		internal UISelectionFrameAndPoint ContainsPoint(DoublePoint point)
		{
			// The first visible hit wins, and the result is null when nothing is under the point.
			return FrameAndPoints.FirstOrDefault(p => p.Point.IsVisible && p.Point.ContainsPoint(point));
		}

		public void SetCursor<T>(T cursor, bool global = false)
		{
            // Outside the select tool, the cursor is cleared instead of set.
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                ResetCursor();
                return;
            }

			if (global)
			{
				Global.InputDevices.Mouse.UserCursor.SetGlobal(cursor);
			}			
			Global.InputDevices.Mouse.UserCursor.Assign(cursor, Canvas);
		}

		public void ResetCursor()
		{
			Global.InputDevices.Mouse.Cursor = 0;
			Global.InputDevices.Mouse.UserCursor.Unassign(Canvas);
		}
    }
}
