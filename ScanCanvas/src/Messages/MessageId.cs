namespace ScanCanvas.Messages
{
    /// <summary>
    /// Codes of the notices the layer manager raises when layers are created, removed or
    /// selected. They share the layer range of <see cref="SCMessageType"/>.
    /// </summary>
    public enum MessageId
    {
        LayerCreate = 100,

        LayerCreated = 101,

        LayerRemoved = 102,

        LayerSelected = 103
    }
}
