namespace ScanCanvas
{
    /// <summary>
    /// Something that holds canvas objects in drawing order.
    /// </summary>
    public interface ISCObjectContainer
    {
        ICollection2<IScanCanvasObject> Items { get; }
    }
}
