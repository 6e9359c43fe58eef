/*
 * Path-fitting handle placed with one Tuple of point and Angle, the same pair that
 * IFreeFormSegment.GetPointAndAngle returns.
 */
namespace ScanCanvas.Selection
{
    using System;
    using ScanCanvas.Geometry;
    using ScanCanvas.Structures;

    public interface IUISelectionPathFittingPoint : INativeShapeOwner
    {
        bool IsVisible { get; set; }

        void SetPositionAndAngle(Tuple<DoublePoint, Angle> info);
    }
}
