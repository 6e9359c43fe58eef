/*
 * Exposes a mouse event's position in global coordinates as a double-precision point.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    public interface IMouseEventPosition
    {
        DoublePoint GlobalPosition { get; }
    }
}
