namespace ScanCanvas.Messages
{
    /// <summary>
    /// Input of a path with the pen tool started.
    /// </summary>
    public class InputPathMessage_BeginInput : SCMessageBase
    {
        public InputPathMessage_BeginInput() : base(SCMessageType.InputPath_BeginInput)
        {
        }
    }

    /// <summary>
    /// Input of a path with the pen tool ended.
    /// </summary>
    public class InputPathMessage_EndInput : SCMessageBase
    {
        public InputPathMessage_EndInput() : base(SCMessageType.InputPath_EndInput)
        {
        }
    }

    /// <summary>
    /// A free-hand stroke started.
    /// </summary>
    public class InputFreeHandMessage_BeginInput : SCMessageBase
    {
        public InputFreeHandMessage_BeginInput() : base(SCMessageType.InputFreeHand_BeginInput)
        {
        }
    }

    /// <summary>
    /// A free-hand stroke ended.
    /// </summary>
    public class InputFreeHandMessage_EndInput : SCMessageBase
    {
        public InputFreeHandMessage_EndInput() : base(SCMessageType.InputFreeHand_EndInput)
        {
        }
    }

    /// <summary>
    /// The current tool changed.
    /// </summary>
    public class ToolMessage_Changed : SCMessageBase
    {
        public ToolMessage_Changed() : base(SCMessageType.Tool_Changed)
        {
        }
    }
}
