namespace ScanCanvas
{
    /// <summary>
    /// A layer or a group: a container that objects can be added to and removed from, with the
    /// messages that keep the views in step.
    /// </summary>
    public interface IBaseSCObjectContainer : ISCObjectContainer, ICollectable
    {
        /// <summary>
        /// Adds the object on top and returns its index.
        /// </summary>
        int Add(IScanCanvasObject obj);

        /// <summary>
        /// Puts the object at the index and returns the index it ends at.
        /// </summary>
        int Move(int index, IScanCanvasObject obj);

        void Remove(IScanCanvasObject obj);

        /// <summary>
        /// Removes the object because it is about to be added elsewhere.
        /// </summary>
        void RemoveForAdd(IScanCanvasObject obj);
    }
}
