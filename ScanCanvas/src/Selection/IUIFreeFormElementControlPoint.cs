/*
 * Element point that also links to a start-end point through a settable property.
 */
namespace ScanCanvas.Selection
{
    public interface IUIFreeFormElementControlPoint : IUIFreeFormElementPoint
    {
        IUIFreeFormElementStartEndPoint StartEndPoint { get; set; }
    }
}
