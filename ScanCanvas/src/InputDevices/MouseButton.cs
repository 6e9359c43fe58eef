/*
 * Mouse buttons with explicit values, from None at 0 to Gesture at 6.
 */
namespace ScanCanvas.InputDevices
{
    public enum MouseButton
    {
        None = 0,

        Left = 1,

        Middle = 2,

        Right = 3,

        XButton1 = 4,

        XButton2 = 5,

        Gesture = 6
    }
}
