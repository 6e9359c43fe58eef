/*
 * Selection target that reports whether it is selected and whether it overlaps a Rect.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Structures;

    public interface ISelectionTarget
    {
        bool Selected { get; }

        bool IsOverlap(Rect rect);
    }
}
