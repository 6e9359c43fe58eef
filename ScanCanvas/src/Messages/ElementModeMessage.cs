namespace ScanCanvas.Messages
{
    /// <summary>
    /// The codes of every element editor message, for receivers that take them all.
    /// </summary>
    public static class ElementModeMessage
    {
        public static readonly int[] All =
        {
            (int)SCMessageType.ElementMode_BeginMode,
            (int)SCMessageType.ElementMode_EndMode,
            (int)SCMessageType.ElementMode_MoveStart,
            (int)SCMessageType.ElementMode_MoveEnd
        };
    }

    /// <summary>
    /// The element editor was opened on a free form.
    /// </summary>
    public class ElementModeMessage_BeginMode : SCMessageBase
    {
        public ElementModeMessage_BeginMode() : base(SCMessageType.ElementMode_BeginMode)
        {
        }
    }

    /// <summary>
    /// The element editor was closed.
    /// </summary>
    public class ElementModeMessage_EndMode : SCMessageBase
    {
        public ElementModeMessage_EndMode() : base(SCMessageType.ElementMode_EndMode)
        {
        }
    }

    /// <summary>
    /// A drag of element points started.
    /// </summary>
    public class ElementModeMessage_MoveStart : SCMessageBase
    {
        public ElementModeMessage_MoveStart() : base(SCMessageType.ElementMode_MoveStart)
        {
        }
    }

    /// <summary>
    /// A drag of element points ended.
    /// </summary>
    public class ElementModeMessage_MoveEnd : SCMessageSCObjNoResult
    {
        public ElementModeMessage_MoveEnd() : base(SCMessageType.ElementMode_MoveEnd)
        {
        }
    }
}
