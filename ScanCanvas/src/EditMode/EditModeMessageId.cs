namespace ScanCanvas.EditMode
{
    /// <summary>
    /// Codes of the edit mode's messages, in the 800 range of the message codes.
    /// </summary>
    public enum EditModeMessageId
    {
        /// <summary>
        /// A group was chosen for group editing.
        /// </summary>
        GroupSelect = 800
    }
}
