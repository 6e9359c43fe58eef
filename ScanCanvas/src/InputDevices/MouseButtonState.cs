/*
 * Button state: Released is 0 and Pressed is 1.
 */
namespace ScanCanvas.InputDevices
{
    public enum MouseButtonState
    {
        Released = 0,

        Pressed = 1
    }
}
