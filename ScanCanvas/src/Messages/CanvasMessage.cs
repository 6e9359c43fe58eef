namespace ScanCanvas.Messages
{
    /// <summary>
    /// A mouse button went up on the canvas.
    /// </summary>
    public class CanvasMessage_MouseUp : SCMessageBase
    {
        public CanvasMessage_MouseUp() : base(SCMessageType.Canvas_MouseUp)
        {
        }
    }

    /// <summary>
    /// The canvas zoom changed.
    /// </summary>
    public class CanvasMessage_ScaleChanged : SCMessageBase
    {
        public CanvasMessage_ScaleChanged() : base(SCMessageType.Canvas_ScaleChanged)
        {
        }
    }

    /// <summary>
    /// A zoom drag started.
    /// </summary>
    public class CanvasMessage_ZoomStart : SCMessageBase
    {
        public CanvasMessage_ZoomStart() : base(SCMessageType.Canvas_ZoomStart)
        {
        }
    }

    /// <summary>
    /// A zoom drag ended.
    /// </summary>
    public class CanvasMessage_ZoomEnd : SCMessageBase
    {
        public CanvasMessage_ZoomEnd() : base(SCMessageType.Canvas_ZoomEnd)
        {
        }
    }
}
