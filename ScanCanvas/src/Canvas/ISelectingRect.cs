/*
 * Contract for the rectangle drawn while selecting: its size is set through SetSize and read back
 * as Bounds.
 */
namespace ScanCanvas.Canvas
{
    using ScanCanvas.Structures;

    public interface ISelectingRect : INativeShapeOwner
    {
        void SetSize(double width, double height);

        Rect Bounds { get; }
    }
}
