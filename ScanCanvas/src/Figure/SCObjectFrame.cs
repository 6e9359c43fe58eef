using System;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// The frame of a canvas object: its bounds without its rotation, its angle and the bounds
    /// turned by that angle. The selection frame's handles report presses here.
    /// </summary>
    public abstract class SCObjectFrame : BaseFrame
    {
        private RotatedRect mRotatedBounds;
        private Rect mRotatedFrom;
        private double mRotatedAngle;

        /// <summary>
        /// A resize handle was pressed; the select tool starts resizing.
        /// </summary>
        public static event EventHandler<SCSelectionFramePointMouseEventArgs> SelectionPointMouseDown;

        /// <summary>
        /// The rotation handle was pressed; the select tool starts rotating.
        /// </summary>
        public static event EventHandler<SCSelectionFrameRotationPointMouseEventArgs> RotationPointMouseDown;

        /// <summary>
        /// The inside of the frame was pressed; the select tool starts moving.
        /// </summary>
        public static event EventHandler<SCSelectionFrameMoveAreaMouseEventArgs> MoveAreaMouseDown;

        /// <summary>
        /// The handle of text fitted to a path was pressed; the select tool starts sliding the
        /// text along the path.
        /// </summary>
        public static event EventHandler<SCSelectionFramePathFittingPointMouseEventArgs> PathFittingPointMouseDown;

        /// <summary>
        /// Bounds without the object's own rotation.
        /// </summary>
        public abstract Rect Bounds { get; }

        /// <summary>
        /// Whether the bounds changed since they were last computed.
        /// </summary>
        public abstract bool IsBoundsChanged { get; }

        /// <summary>
        /// Whether the bounds a group takes from this object changed.
        /// </summary>
        public abstract bool IsBoundsForGroupingChanged { get; }

        public double Angle => GetAngle();

        /// <summary>
        /// The bounds turned by the angle about their centre.
        /// </summary>
        public RotatedRect RotatedBounds
        {
            get
            {
                var bounds = Bounds;
                var angle = Angle;
                if (mRotatedBounds == null || angle != mRotatedAngle || !Rect.Equals(bounds, mRotatedFrom))
                {
                    mRotatedBounds = new RotatedRect(bounds, angle);
                    mRotatedFrom = bounds.Clone();
                    mRotatedAngle = angle;
                }
                return mRotatedBounds;
            }
        }

        protected abstract double GetAngle();

        public DoublePoint GetCenterPoint()
        {
            return Bounds.CenterPoint;
        }

        /// <summary>
        /// Drops the cached values; true when there was something to drop.
        /// </summary>
        public virtual bool ClearCache()
        {
            if (mRotatedBounds == null)
            {
                return false;
            }
            mRotatedBounds = null;
            return true;
        }

        public void OnSelectionPointMouseDown(object sender, SCSelectionFramePointMouseEventArgs e)
        {
            SelectionPointMouseDown?.Invoke(sender, e);
        }

        public void OnSelectionPointMouseRightButtonDown(object sender, SCSelectionFramePointMouseEventArgs e)
        {
            SendRightButton(e, true);
        }

        public void OnSelectionPointMouseRightButtonUp(object sender, SCSelectionFramePointMouseEventArgs e)
        {
            SendRightButton(e, false);
        }

        public void OnRotationPointMouseDown(object sender, SCSelectionFrameRotationPointMouseEventArgs e)
        {
            RotationPointMouseDown?.Invoke(sender, e);
        }

        public void OnRotationPointMouseRightButtonDown(object sender, SCSelectionFrameRotationPointMouseEventArgs e)
        {
            SendRightButton(e, true);
        }

        public void OnRotationPointMouseRightButtonUp(object sender, SCSelectionFrameRotationPointMouseEventArgs e)
        {
            SendRightButton(e, false);
        }

        public void OnMoveAreaMouseDown(object sender, SCSelectionFrameMoveAreaMouseEventArgs e)
        {
            MoveAreaMouseDown?.Invoke(sender, e);
        }

        public void OnMoveAreaMouseRightButtonDown(object sender, SCSelectionFrameMoveAreaMouseEventArgs e)
        {
            SendRightButton(e, true);
        }

        public void OnMoveAreaMouseRightButtonUp(object sender, SCSelectionFrameMoveAreaMouseEventArgs e)
        {
            SendRightButton(e, false);
        }

        public void OnPathFittingPointMouseDown(object sender, SCSelectionFramePathFittingPointMouseEventArgs e)
        {
            PathFittingPointMouseDown?.Invoke(sender, e);
        }

        public void OnPathFittingPointMouseRightButtonDown(object sender, SCSelectionFramePathFittingPointMouseEventArgs e)
        {
            SendRightButton(e, true);
        }

        public void OnPathFittingPointMouseRightButtonUp(object sender, SCSelectionFramePathFittingPointMouseEventArgs e)
        {
            SendRightButton(e, false);
        }

        /// <summary>
        /// A right click on the frame opens the context menu, as one on the selection does.
        /// </summary>
        private static void SendRightButton(SCSelectionFrameBaseMouseEventArgs e, bool down)
        {
            var manager = e?.SCObject?.Manager;
            if (manager == null)
            {
                return;
            }
            if (down)
            {
                manager.MessageCenter.Send(new SelectionMessage_MouseRightButtonDown());
            }
            else
            {
                manager.MessageCenter.Send(new SelectionMessage_MouseRightButtonUp());
            }
        }
    }
}
