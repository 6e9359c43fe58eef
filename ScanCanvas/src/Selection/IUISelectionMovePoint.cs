/*
 * Move point shape with a visibility flag and a write-only Center.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Structures;

    public interface IUISelectionMovePoint : INativeShapeOwner
    {
        bool IsVisible { get; set; }

        DoublePoint Center { set; }
    }
}
