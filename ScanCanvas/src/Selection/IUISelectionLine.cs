/*
 * Selection line shape with a visibility flag; Data is write-only and takes a PathGeometry.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Geometry;

    public interface IUISelectionLine : INativeShapeOwner
    {
        bool IsVisible { get; set; }

        PathGeometry Data { set; }
    }
}
