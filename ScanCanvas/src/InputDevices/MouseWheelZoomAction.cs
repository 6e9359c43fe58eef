/*
 * Zoom action exposing the scale percent, the scroll size and whether zooming is allowed;
 * ChangeScale returns a bool.
 */
namespace ScanCanvas.InputDevices
{
    using ScanCanvas.Structures;

    public interface MouseWheelZoomAction
    {
        double ScalePercent { get; }

        DoubleSize ScrollSize { get; }

        bool CanZoom { get; }

        bool ChangeScale();
    }
}
