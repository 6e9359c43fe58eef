/*
 * Kinds of top-canvas drag. None comes first, so its implicit value is 0.
 */
namespace ScanCanvas.Canvas
{
    public enum TopCanvasDragType
    {
        None,

        FreeForm,

        SelectionPoint,

        MoveArea,

        RotatePoint,

        ElementPoint
    }
}
