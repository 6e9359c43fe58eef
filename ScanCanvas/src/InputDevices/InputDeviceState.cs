/*
 * One bit per mouse button or modifier key; for example, LButton | Shift gives 0x05, and Normal,
 * which is 0, means none.
 */
namespace ScanCanvas.InputDevices
{
    public static class InputDeviceState
    {
        public const int Normal = 0x00;

        public const int LButton = 0x01;

        public const int RButton = 0x02;

        public const int Shift = 0x04;

        public const int Control = 0x08;

        public const int Alt = 0x10;
    }
}
