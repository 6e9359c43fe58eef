namespace ScanCanvas.Messages
{
    /// <summary>
    /// Base of the messages sent when the selection changes.
    /// </summary>
    public abstract class SelectionMessage_ChangedBase : SCMessageBase
    {
        protected SelectionMessage_ChangedBase(SCMessageType type) : base(type)
        {
        }
    }

    /// <summary>
    /// The selection changed on the canvas.
    /// </summary>
    public class SelectionMessage_Changed : SelectionMessage_ChangedBase
    {
        public SelectionMessage_Changed() : base(SCMessageType.Selection_Changed)
        {
        }
    }

    /// <summary>
    /// The selection was changed by the program rather than by the pointer.
    /// </summary>
    public class SelectionMessage_ChangedByLibray : SelectionMessage_ChangedBase
    {
        public SelectionMessage_ChangedByLibray() : base(SCMessageType.Selection_ChangedByLibray)
        {
        }
    }

    /// <summary>
    /// The selected points of the element editor changed.
    /// </summary>
    public class SelectionMessage_ElementChanged : SCMessageBase
    {
        public SelectionMessage_ElementChanged() : base(SCMessageType.Selection_ElementChanged)
        {
        }
    }

    /// <summary>
    /// The right mouse button went down on the selection frame.
    /// </summary>
    public class SelectionMessage_MouseRightButtonDown : SCMessageBase
    {
        public SelectionMessage_MouseRightButtonDown() : base(SCMessageType.Selection_MouseRightButtonDown)
        {
        }
    }

    /// <summary>
    /// The right mouse button went up on the selection frame.
    /// </summary>
    public class SelectionMessage_MouseRightButtonUp : SCMessageBase
    {
        public SelectionMessage_MouseRightButtonUp() : base(SCMessageType.Selection_MouseRightButtonUp)
        {
        }
    }
}
