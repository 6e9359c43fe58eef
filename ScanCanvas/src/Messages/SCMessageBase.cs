namespace ScanCanvas.Messages
{
    /// <summary>
    /// Base of every message the engine sends through its message centre. Receivers register for
    /// message codes, so each message carries the code of its kind.
    /// </summary>
    public abstract class SCMessageBase
    {
        /// <summary>
        /// The message code, one of the <see cref="SCMessageType"/> values.
        /// </summary>
        public int Id { get; }

        protected SCMessageBase(int id)
        {
            Id = id;
        }

        protected SCMessageBase(SCMessageType type) : this((int)type)
        {
        }
    }
}
