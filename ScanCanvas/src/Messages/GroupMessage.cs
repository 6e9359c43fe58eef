namespace ScanCanvas.Messages
{
    /// <summary>
    /// A group, or the selection group, was created.
    /// </summary>
    public class GroupMessage_Create : SCMessageBase
    {
        public IMultipleObjects Group { get; }

        public GroupMessage_Create(IMultipleObjects group) : base(SCMessageType.Group_Create)
        {
            Group = group;
        }
    }

    /// <summary>
    /// A property of the selection group changed; <see cref="Param"/> says which.
    /// </summary>
    public class SelectionGroupMessage_ChangeProperty : SCMessageBase
    {
        public ChangePropOperation Param { get; }

        /// <summary>
        /// The same value as <see cref="Param"/>.
        /// </summary>
        public ChangePropOperation Operation => Param;

        public SelectionGroupMessage_ChangeProperty(ChangePropOperation op) : base(SCMessageType.SelectionGroup_ChangeProperty)
        {
            Param = op;
        }
    }
}
