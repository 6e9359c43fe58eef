/*
 * Lists the mouse events told apart: enter, exit, move, and left or right button press and
 * release.
 */
namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// マウスイベントの種類
    /// </summary>
    public enum MouseEventType
    {
        Entered,
        Exited,
        Moved,
        LeftButtonDown,
        LeftButtonUp,
        RightButtonDown,
        RightButtonUp
    }
}
