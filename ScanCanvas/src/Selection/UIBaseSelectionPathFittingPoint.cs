/*
 * Base for the handle that marks where text fitted to a path starts. The handle shape is a small
 * cross around the origin. SetPositionAndAngle places it with a transform built from the frame's
 * path-fitting data. Its mouse handlers forward select-tool presses to the object's frame and set
 * or clear the cursor and SelectionManager.FrameOn.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionPathFittingPoint : IUISelectionPathFittingPoint, INativeShapeOwner
    {
        protected IScanCanvasObject SCObject;

        protected const long BorderColor = 0xFF0000FF;
        protected const long FillColor = 0xFFFFFFFF;

        protected const int BorderWidth = 2;
        protected const int BorderSize = 8;
        protected const int StrokeThicknessExpand = 6;

        public abstract bool IsVisible { get; set; }

        protected PathGeometry Data { get; }

        public abstract Object NativeShape { get;  }

        protected abstract Transform Transform { set; }

        protected abstract void SetCursor(bool global);

        protected abstract void ClearCursor();

        protected UIBaseSelectionPathFittingPoint(IScanCanvasObject scobject)
        {
            SCObject = scobject;
            // Two zero-height and zero-width rectangles, one from x -5 to 5 and one from y -5 to
            // 5, which together make a cross centred on the origin.
            Data = new PathGeometry(new PathSegmentCollection[]{
                PathSegmentCollection.FromRect(new Rect(-5, 0, 10, 0),false),
                PathSegmentCollection.FromRect(new Rect(0, -5, 0, 10),false)
            });
        }

        /// <summary>
        /// Null data moves the cross to (-1000,-1000) instead of changing its visibility.
        /// </summary>
        public void SetPositionAndAngle(Tuple<DoublePoint, Angle> info)
        {
            if (info == null)
            {
                Transform = new TranslateTransform(-1000, -1000);
                return;
            }
            // The rotation comes first so the cross turns about its own centre before it is moved;
            // the other order would turn it about the canvas origin.
            Transform = new TransformGroup(new Transform[]{
                    new RotateTransform(info.Item2.Degrees),
                    new TranslateTransform(info.Item1.X, info.Item1.Y)});
        }

        protected bool OnMouseDown(Object sender, SCSelectionFramePathFittingPointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnPathFittingPointMouseDown(sender, e);
            SetCursor(true);
            return true;
        }
        protected bool OnMouseRightButtonDown(Object sender, SCSelectionFramePathFittingPointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnPathFittingPointMouseRightButtonDown(sender, e);
            return true;
        }
        protected bool OnMouseRightButtonUp(Object sender, SCSelectionFramePathFittingPointMouseEventArgs e)
        {
            if (!SCObject.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            SCObject.ObjFrame.OnPathFittingPointMouseRightButtonUp(sender, e);
            return true;
        }
        /// <summary>
        /// Sets FrameOn to Move, the same state that the move area uses.
        /// </summary>
        protected bool OnMouseEnter()
        {
            SCObject.Manager.SelectionManager.FrameOn = SelectingFrameOn.Move;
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
