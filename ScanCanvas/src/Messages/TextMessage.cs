namespace ScanCanvas.Messages
{
    /// <summary>
    /// The codes of every text message, for receivers that take them all.
    /// </summary>
    public static class TextMessage
    {
        public static readonly int[] All =
        {
            (int)SCMessageType.Text_BeginEditMode,
            (int)SCMessageType.Text_EndEditMode,
            (int)SCMessageType.Text_BeginTextEdit,
            (int)SCMessageType.Text_EndTextEdit
        };
    }

    /// <summary>
    /// Text edit mode started.
    /// </summary>
    public class TextMessage_BeginEditMode : SCMessageBase
    {
        public TextMessage_BeginEditMode() : base(SCMessageType.Text_BeginEditMode)
        {
        }
    }

    /// <summary>
    /// Text edit mode ended.
    /// </summary>
    public class TextMessage_EndEditMode : SCMessageBase
    {
        public TextMessage_EndEditMode() : base(SCMessageType.Text_EndEditMode)
        {
        }
    }

    /// <summary>
    /// Editing of a text object started.
    /// </summary>
    public class TextMessage_BeginTextEdit : SCMessageBase
    {
        public TextMessage_BeginTextEdit() : base(SCMessageType.Text_BeginTextEdit)
        {
        }
    }

    /// <summary>
    /// Editing of a text object ended.
    /// </summary>
    public class TextMessage_EndTextEdit : SCMessageBase
    {
        public TextMessage_EndTextEdit() : base(SCMessageType.Text_EndTextEdit)
        {
        }
    }
}
