/*
 * Zoom anchor choices with explicit values 0 to 2.
 */
namespace ScanCanvas.InputDevices
{
    public enum ZoomOrigin
    {
        TopLeft = 0,

        ScreenCenter = 1,

        Mouse = 2
    }
}
