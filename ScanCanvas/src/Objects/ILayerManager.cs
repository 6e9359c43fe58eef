namespace ScanCanvas
{
    /// <summary>
    /// Keeps the layers of the canvas and which one is selected.
    /// </summary>
    public interface ILayerManager : IManagerBase
    {
        ICollection2<ILayer> Layers { get; }

        IGroupManager GroupManagerIntf { get; }

        /// <summary>
        /// The layer new objects go into.
        /// </summary>
        ILayer Selected { get; set; }

        ILayer Create(string name);

        ILayer Find(int Id);

        /// <summary>
        /// The layer that holds the object with the id, directly or inside a group.
        /// </summary>
        ILayer FindLayer(int objId);

        ILayer Find(IScanCanvasObject obj);

        void Remove(int Id);

        void Remove(ILayer item);

        void SetOwner(IManager manager);

        void Move(int index, ILayer item);

        IScanCanvasObject FindScanCanvasObjectByName(string name);

        void Clear();
    }
}
