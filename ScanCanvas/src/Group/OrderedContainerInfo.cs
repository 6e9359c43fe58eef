namespace ScanCanvas.Group
{
    /// <summary>
    /// The layer or group an ordered walk of the canvas is entering.
    /// </summary>
    public class OrderedContainerInfo
    {
        public OrderedContainerInfo(ILayer layer)
        {
            Container = layer;
        }

        public OrderedContainerInfo(IGroup group)
        {
            Container = group;
        }

        public IBaseSCObjectContainer Container { get; }

        /// <summary>
        /// The container as a layer, or null.
        /// </summary>
        public ILayer Layer => Container as ILayer;

        /// <summary>
        /// The container as a group, or null.
        /// </summary>
        public IGroup Group => Container as IGroup;
    }
}
