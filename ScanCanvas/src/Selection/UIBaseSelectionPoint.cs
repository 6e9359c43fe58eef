/*
 * Base for a resize handle at one of the frame's positions. The Center setter turns a point into
 * the handle's square. The cursor is chosen from the object's angle and the handle's position. The
 * mouse handlers forward select-tool presses to the object's frame and mark FrameOn as Point while
 * the mouse is over the handle.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionPoint : IUISelectionPoint, INativeShapeOwner
    {
        protected const long BorderColor = 0xFF0000FF;
        protected const long FillColor = 0xFFFFFFFF;

        protected const int BorderWidth = 2;
        public const int BorderSize = 6;
        protected const int StrokeThicknessExpand = 6;

        protected PointPosition position;

        protected IScanCanvasObject SCObject;

        public abstract bool IsVisible { get; set; }
        /// <summary>
        /// Centres a 6 by 6 square on the point. A centre of (10,10) gives a square from (7,7) to
        /// (13,13), matching BorderSize.
        /// </summary>
        public DoublePoint Center { set { Data = new Rect(value.X - 3, value.Y - 3, 6, 6); } }
        /// <summary>
        /// Recomputed on every read, so a rotated object gets a cursor that follows its current
        /// angle.
        /// </summary>
        private CursorTypes Cursor { get { return UISelectionFrameUtils.GetSelectionPointCursor(SCObject.Angle, position); } }
        protected abstract Rect Data { set; }
        public abstract Object NativeShape { get;  }
        protected abstract void SetCursor(bool global, CursorTypes cursor);
        protected abstract void ClearCursor();

        protected UIBaseSelectionPoint(IScanCanvasObject scobject, PointPosition pointPosition)
        {
            SCObject = scobject;
            position = pointPosition;
        }
        protected bool OnMouseDown(Object sender, SCSelectionFramePointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnSelectionPointMouseDown(sender, e);
            SetCursor(true, Cursor);
            return true;
        }
        /// <summary>
        /// Forwards nothing; it only reports whether the select tool is active.
        /// </summary>
        protected bool OnMouseUp(Object sender, SCSelectionFramePointMouseEventArgs e)
        {
            return SCObject.Manager.ToolManager.ToolIsSelect;
        }
        protected bool OnMouseRightButtonDown(Object sender, SCSelectionFramePointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnSelectionPointMouseRightButtonDown(sender, e);
            return true;
        }
        protected bool OnMouseRightButtonUp(Object sender, SCSelectionFramePointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnSelectionPointMouseRightButtonUp(sender, e);
            return true;
        }
        protected bool OnMouseEnter()
        {
            SCObject.Manager.SelectionManager.FrameOn = SelectingFrameOn.Point;
            SetCursor(false, Cursor);
            return true;
        }
        protected bool OnMouseLeave()
        {
            SCObject.Manager.SelectionManager.FrameOn = SelectingFrameOn.None;
            ClearCursor();
            return false;
        }
    }
}
