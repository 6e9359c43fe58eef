/*
 * Top canvas contract for dragging. BeginDrag takes the start point, an IDragDropAction and a
 * TopCanvasDragType, EndDrag ends the drag, and Dragging and DragType report the state in between.
 */
namespace ScanCanvas.Canvas
{
    using System.Collections.Generic;
    using ScanCanvas.DragDrop;

    public interface ITopCanvasContainer : ICanvasContainer, IPanelWrapper, IViewWrapper, IShapeOperatorCanvas, ICollection<IFigure>
    {
        bool Dragging { get; }

        TopCanvasDragType DragType { get; }

        void BeginDrag(double x, double y, IDragDropAction dragDropAction, TopCanvasDragType type);

        void EndDrag();
    }
}
