using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ScanCanvas.DragDrop;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// ドラッグ操作を受ける最前面のキャンバスです。It lets clicks through until a drag begins; then
    /// it becomes hit-testable and captures the mouse, so every move reaches the drag action
    /// until a button is released.
    /// </summary>
    public class TopCanvasContainer : CanvasContainer, ITopCanvasContainer
    {
        IDragDropAction mDragDropAction;
        double mDragX;
        double mDragY;

        /// <summary>
        /// ドラッグ中か
        /// </summary>
        public bool Dragging { get; private set; }

        /// <summary>
        /// ドラッグの種類
        /// </summary>
        public TopCanvasDragType DragType { get; private set; }

        public TopCanvasContainer(Panel canvas) : base(canvas)
        {
            Container.MouseMove += OnDragMouseMove;
            Container.PreviewMouseUp += OnDragMouseUp;
            Container.PreviewMouseRightButtonDown += OnDragMouseRightButtonDown;
            Container.LostMouseCapture += (sender, e) => { if (Dragging) EndDrag(); };
        }

        /// <summary>
        /// ドラッグを始めます。(x, y) is in canvas coordinates; each move hands the action the
        /// distance from the previous position.
        /// </summary>
        public void BeginDrag(double x, double y, IDragDropAction dragDropAction, TopCanvasDragType type)
        {
            Dragging = true;
            DragType = type;
            mDragDropAction = dragDropAction;
            mDragX = x;
            mDragY = y;

            // The action gets its begin call before the layer starts taking moves.
            mDragDropAction.OnDragBegin(mDragX, mDragY);
            Container.Background = Brushes.Transparent;
            Container.CaptureMouse();
        }

        /// <summary>
        /// ドラッグを終えます。The action is ended exactly once, whichever way the drag stops.
        /// </summary>
        public void EndDrag()
        {
            var action = mDragDropAction;
            mDragDropAction = null;
            Dragging = false;
            DragType = TopCanvasDragType.None;
            Container.Background = null;
            if (Container.IsMouseCaptured)
            {
                Container.ReleaseMouseCapture();
            }
            action?.OnDragEnd();
        }

        private void OnDragMouseMove(object sender, MouseEventArgs e)
        {
            if (!Dragging)
            {
                return;
            }
            var p = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e).CanvasPosition;
            mDragDropAction.OnMouseMove(p.X, p.Y, p.X - mDragX, p.Y - mDragY);
            mDragX = p.X;
            mDragY = p.Y;
            e.Handled = true;
        }

        private void OnDragMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!Dragging)
            {
                return;
            }
            EndDrag();
            e.Handled = true;
        }

        /// <summary>
        /// A right click during a drag cancels it and clears the selection.
        /// </summary>
        private void OnDragMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Dragging)
            {
                return;
            }
            EndDrag();
            Owner.Owner.SelectionManager.Clear();
            e.Handled = true;
        }
    }
}
