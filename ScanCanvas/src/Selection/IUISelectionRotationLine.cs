/*
 * Rotation line shape drawn between two points that SetPoint sets together.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Structures;

    public interface IUISelectionRotationLine : INativeShapeOwner
    {
        bool IsVisible { get; set; }

        void SetPoint(DoublePoint point1, DoublePoint point2);
    }
}
