namespace ScanCanvas.Messages
{
    /// <summary>
    /// A message about one layer; the layer manager sends it with a <see cref="MessageId"/> code
    /// when layers are created, removed or selected.
    /// </summary>
    public class LayerMessage_Base : SCMessageBase
    {
        public ILayer Layer { get; }

        public LayerMessage_Base(int id, ILayer layer) : base(id)
        {
            Layer = layer;
        }
    }

    /// <summary>
    /// A property of a layer (name, visibility, selection) changed.
    /// </summary>
    public class LayerMessage_ChangeProperty : LayerMessage_Base
    {
        public LayerMessage_ChangeProperty(ILayer layer) : base((int)SCMessageType.Layer_ChangeProperty, layer)
        {
        }
    }
}
