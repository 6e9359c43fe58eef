/*
 * Starts a drag at x, y through one Begin method per kind, and ends it with one shared EndDrag.
 * Every Begin method except BeginDragElementPoint also takes the target IScanCanvasObject.
 */
namespace ScanCanvas.DragDrop
{
    using ScanCanvas.Figure;

    public interface IDragDropManager
    {
        void BeginDragFreeForm(double x, double y, IScanCanvasObject obj);

        /// <summary>
        /// pos tells which of the eight PointPosition handles is being dragged.
        /// </summary>
        void BeginDragSelectionPoint(double x, double y, IScanCanvasObject obj, PointPosition pos);

        void BeginDragMoveArea(double x, double y, IScanCanvasObject obj);

        void BeginDragRotationPoint(double x, double y, IScanCanvasObject obj);

        void BeginDragPathFittingPoint(double x, double y, IScanCanvasObject obj);

        void BeginDragElementPoint(double x, double y);

        void EndDrag();
    }
}
