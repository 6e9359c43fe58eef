/*
 * Selection handle with a write-only Center and a visibility flag.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Structures;

    public interface IUISelectionPoint : INativeShapeOwner
    {
        DoublePoint Center { set; }

        bool IsVisible { get; set; }
    }
}
