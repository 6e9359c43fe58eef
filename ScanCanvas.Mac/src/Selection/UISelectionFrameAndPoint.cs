/*
 * Pairs a selection frame with one of its mouse-aware points, so the pair can be compared and sent
 * mouse events as one target. IsSameObject compares both members by reference and returns false
 * for null. Every event method forwards only to Point, leaving Frame as identifying data.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// フレーム自身と、フレーム上の要素が保持するマウスイベントを識別できるようにするとともに、それらを格納するためのクラスです。
    /// </summary>
    public class UISelectionFrameAndPoint
    {
        public UISelectionFrame Frame { get; }
        public IUISelectionPointHavingMouseEvent Point { get; }

        internal UISelectionFrameAndPoint(UISelectionFrame frame, IUISelectionPointHavingMouseEvent point)
        {
            Frame = frame;
            Point = point;
        }

        /// <summary>
        /// Equality is by reference on both parts, so the same point under a different frame
        /// instance counts as different.
        /// </summary>
        internal bool IsSameObject(UISelectionFrameAndPoint other)
        {
            if (other == null) return false;
            return Frame == other.Frame && Point == other.Point;
        }


        #region 外部からイベントを呼び出す用 ----------------------------------

        public void MouseDown(SCMouseEventArgs e)
        {
            Point.MouseDown(e);
        }

        public void MouseUp(SCMouseEventArgs e)
        {
            Point.MouseUp(e);
        }

        public void RightMouseDown(SCMouseEventArgs e)
        {
            Point.RightMouseDown(e);
        }

        public void RightMouseUp(SCMouseEventArgs e)
        {
            Point.RightMouseUp(e);
        }

        public void MouseEnter(SCMouseEventArgs e)
        {
            Point.MouseEnter(e);
        }

        public void MouseLeave(SCMouseEventArgs e)
        {
            Point.MouseLeave(e);
        }

        public void MouseMove(SCMouseEventArgs e)
        {
            Point.MouseMove(e);
        }

        public void MouseDragged(SCMouseEventArgs e)
        {
            Point.MouseDragged(e);
        }

        #endregion -------------------------------------------------------------
    }
}
