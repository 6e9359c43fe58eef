/*
 * Callbacks for one drag: OnDragBegin at the start point, OnMouseMove with the position and its
 * delta, and OnDragEnd to finish.
 */
namespace ScanCanvas.DragDrop
{
    public interface IDragDropAction
    {
        IScanCanvasObject SCObject { get; }

        bool IsDragStart { get; }

        void OnDragBegin(double x, double y);

        void OnDragEnd();

        void OnMouseMove(double x, double y, double dx, double dy);
    }
}
