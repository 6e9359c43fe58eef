using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// One segment of a path, from a start point to an end point.
    /// </summary>
    public interface IPathSegment
    {
        DoublePoint StartPoint { get; set; }

        DoublePoint EndPoint { get; set; }

        double Length { get; }
    }

    /// <summary>
    /// A straight segment.
    /// </summary>
    public interface ILine : IPathSegment
    {
    }

    /// <summary>
    /// A cubic Bezier segment.
    /// </summary>
    public interface IBezier : IPathSegment
    {
        DoublePoint ControlPoint1 { get; set; }

        DoublePoint ControlPoint2 { get; set; }
    }
}
