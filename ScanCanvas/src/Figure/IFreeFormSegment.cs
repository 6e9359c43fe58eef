/*
 * One segment of a free-form path, either Line or Bezier. It exposes bounds, control-point bounds,
 * its start point, points and a flattened form as Line items. Geometric operations return an
 * IFreeFormSegment and come in several forms: a point-mapping function, an AffineTransform, a
 * MathNet matrix, or rotate, scale and move helpers.
 */
namespace ScanCanvas.Figure
{
    using System;
    using System.Collections.Generic;
    using MathNet.Numerics.LinearAlgebra;
    using ScanCanvas.Geometry;
    using ScanCanvas.Structures;

    public interface IFreeFormSegment : IPathSegment, ICollectable
    {
        FreeFormSegmentType Type { get; }

        Rect Bounds { get; }

        Rect ControlPointBounds { get; }

        DoublePoint StartPoint { get; set; }

        Polygon2D Polygon { get; set; }

        IEnumerable<DoublePoint> Points { get; }

        IEnumerable<Line> Flattened { get; }

        /// <summary>
        /// Clone returns a segment, while Assign takes another segment and returns nothing.
        /// </summary>
        IFreeFormSegment Clone();

        void Assign(IFreeFormSegment freeFormSegment);

        IFreeFormSegment Convert(Func<DoublePoint, DoublePoint> func);

        IFreeFormSegment Rotate(DoublePoint centerPoint, double angle);

        IFreeFormSegment ChangeScale(double scale);

        IFreeFormSegment MoveBy(double x, double y);

        IFreeFormSegment TransformBy(Matrix<double> m);

        IFreeFormSegment Convert(AffineTransform affineTransform);

        bool IsPoint();

        /// <summary>
        /// Divide returns a sequence of segments rather than a fixed pair.
        /// </summary>
        IEnumerable<IFreeFormSegment> Divide();

        IFreeFormSegment ChangeSegmentType();

        bool IntersectsWith(IFreeFormSegment seg);

        double Length { get; }

        IFreeFormSegment Reverse();

        /// <summary>
        /// GetPointAndAngle maps a position to a point and Angle pair, the same tuple shape that
        /// IUISelectionPathFittingPoint.SetPositionAndAngle accepts. GetPosition goes from a point
        /// to a pair of doubles.
        /// </summary>
        Tuple<DoublePoint, Angle> GetPointAndAngle(double position);

        Tuple<double, double> GetPosition(DoublePoint point);
    }
}
