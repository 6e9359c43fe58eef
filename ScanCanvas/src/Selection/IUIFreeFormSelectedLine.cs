/*
 * Selected-line visual bound to one segment of a figure. Update takes a center point and angle,
 * and SetSegmentType takes a FreeFormSegmentType.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Figure;
    using ScanCanvas.Structures;

    public interface IUIFreeFormSelectedLine
    {
        PathSegmentCollection Figure { get; }

        IFreeFormSegment Segment { get; }

        void Update(DoublePoint centerPoint, double angle);

        void SetSegmentType(FreeFormSegmentType freeFormSegmentType);
    }
}
