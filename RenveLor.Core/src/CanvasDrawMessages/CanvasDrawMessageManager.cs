namespace RenveLor.Core.CanvasDrawMessages
{
    /// <summary>
    /// Names for the canvas message codes that receivers register for.
    /// </summary>
    public static class CanvasDrawMessageManager
    {
        /// <summary>
        /// Canvas message codes, the same numbers as the matching <see cref="ScanCanvas.Messages.SCMessageType"/> values.
        /// </summary>
        public static class MessageType
        {
            public const int CanvasMessage_ZoomStart = 506;
            public const int CanvasMessage_ZoomEnd = 507;
            public const int InputPathMessage_BeginInput = 1400;
            public const int InputPathMessage_EndInput = 1401;
            public const int InputFreeHandMessage_BeginInput = 1500;
            public const int InputFreeHandMessage_EndInput = 1501;
        }
    }
}
