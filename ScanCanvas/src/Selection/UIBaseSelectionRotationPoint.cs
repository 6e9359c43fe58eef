/*
 * Base for the rotation handle above the selection frame. The frame's Update sets its centre.
 * Select-tool presses go to the object's frame, with a global cursor on left press. Hovering marks
 * FrameOn as RotatePoint.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionRotationPoint : IUISelectionRotationPoint, INativeShapeOwner
    {
        protected IScanCanvasObject SCObject;

        protected const long BorderColor = 0xFF0000FF;
        protected const long FillColor = 0xFFFFFFFF;

        protected const int BorderWidth = 2;
        protected const int BorderSize = 8;
        protected const int StrokeThicknessExpand = 4;

        public abstract bool IsVisible { get; set; }
        public abstract DoublePoint Center { set; }

        public abstract Object NativeShape { get;  }
        protected abstract void SetCursor(bool global);
        protected abstract void ClearCursor();

        protected UIBaseSelectionRotationPoint(IScanCanvasObject scobject)
        {
            SCObject = scobject;
        }

        /// <summary>
        /// Returns false without forwarding when another tool is active.
        /// </summary>
        protected bool OnMouseDown(Object sender, SCSelectionFrameRotationPointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnRotationPointMouseDown(sender, e);
            SetCursor(true);
            return true;
        }
        protected bool OnMouseRightButtonDown(Object sender, SCSelectionFrameRotationPointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnRotationPointMouseRightButtonDown(sender, e);
            return true;
        }
        protected bool OnMouseRightButtonUp(Object sender, SCSelectionFrameRotationPointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnRotationPointMouseRightButtonUp(sender, e);
            return true;
        }
        /// <summary>
        /// Leave resets FrameOn to None and clears the cursor.
        /// </summary>
        protected bool OnMouseEnter()
        {
            SCObject.Manager.SelectionManager.FrameOn = SelectingFrameOn.RotatePoint;
            SetCursor(false);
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
