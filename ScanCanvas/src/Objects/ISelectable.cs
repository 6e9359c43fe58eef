namespace ScanCanvas
{
    /// <summary>
    /// Something that can be selected on the canvas.
    /// </summary>
    public interface ISelectable
    {
        bool Selected { get; }
    }
}
