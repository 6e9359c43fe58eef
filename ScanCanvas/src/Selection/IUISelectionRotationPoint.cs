/*
 * Rotation handle with a visibility flag and a write-only Center.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Structures;

    public interface IUISelectionRotationPoint : INativeShapeOwner
    {
        bool IsVisible { get; set; }

        DoublePoint Center { set; }
    }
}
