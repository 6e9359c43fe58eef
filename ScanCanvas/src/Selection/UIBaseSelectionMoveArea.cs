/*
 * Base for the move area of a selection frame. Every press handler returns false and does nothing
 * unless the select tool is active; otherwise it forwards the event to the object's frame. Only
 * the left press sets the cursor globally. Entering sets SelectionManager.FrameOn to Move, and
 * leaving resets it to None and clears the cursor.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionMoveArea : INativeShapeOwner
    {
        protected IScanCanvasObject SCObject;
        public abstract Object NativeShape { get;}
        public abstract bool IsVisible { get; set; }

        protected abstract void SetCursor(bool global);

        protected abstract void ClearCursor();

        protected UIBaseSelectionMoveArea(IScanCanvasObject scobject)
        {
            SCObject = scobject;
        }

        /// <summary>
        /// The bool reports whether the event was handled, which is true only under the select
        /// tool.
        /// </summary>
        protected bool OnMouseDown(Object sender, SCSelectionFrameMoveAreaMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnMoveAreaMouseDown(sender, e);
            SetCursor(true);
            return true;
        }
        protected bool OnMouseRightButtonDown(Object sender, SCSelectionFrameMoveAreaMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnMoveAreaMouseRightButtonDown(sender, e);
            return true;
        }
        protected bool OnMouseRightButtonUp(Object sender, SCSelectionFrameMoveAreaMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnMoveAreaMouseRightButtonUp(sender, e);
            return true;
        }
        protected bool OnMouseEnter()
        {
            SCObject.Manager.SelectionManager.FrameOn = SelectingFrameOn.Move;
            SetCursor(false);
            return true;
        }
        /// <summary>
        /// Returns false even though it resets FrameOn, matching the other leave handlers.
        /// </summary>
        protected bool OnMouseLeave()
        {
            SCObject.Manager.SelectionManager.FrameOn = SelectingFrameOn.None;
            ClearCursor();
            return false;
        }
    }
}
