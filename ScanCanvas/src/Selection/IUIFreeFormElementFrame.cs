/*
 * Frame of editable element points and segments for a free form. It lists points, selects and
 * deselects points, control lines and segments, inserts and deletes segments, opens or closes the
 * path and sets segment types. CanClosePath and CanOpenPath are queries paired with ClosePath and
 * OpenPath.
 */
namespace ScanCanvas.Selection
{
    using System.Collections.Generic;

    using ScanCanvas.Figure;
    using ScanCanvas.Structures;

    public interface IUIFreeFormElementFrame
    {
        IList<IUIFreeFormElementPoint> GetElementPointList();

        void Update();

        /// <summary>
        /// Update has a no-argument form and a form limited to the given points.
        /// </summary>
        void Update(IEnumerable<IUIFreeFormElementPoint> points);

        void ClearSelectionPoint();

        void SelectPoint(IUIFreeFormElementPoint point);

        /// <summary>
        /// DeselectPointOnly takes just the point, while DeselectPoint also takes a segment and a
        /// HashSet of selected points.
        /// </summary>
        void DeselectPointOnly(IUIFreeFormElementPoint point);

        bool ControlPointVisibility { get; set; }

        bool IsControlPointLink { get; set; }

        void InsertSegment();

        /// <summary>
        /// DeleteSegment acts on the given UIFreeFormElementPointList, while InsertSegment takes no
        /// arguments.
        /// </summary>
        void DeleteSegment(UIFreeFormElementPointList items);

        void SelectSegments(IFreeFormSegment[] segments);

        /// <summary>
        /// SelectSegments takes an array; SelectSegment takes one segment with a center point and
        /// angle, matching IUIFreeFormSelectedLine.Update.
        /// </summary>
        void SelectSegment(IFreeFormSegment segment, DoublePoint centerPoint, double angle);

        void DeselectSegment(IFreeFormSegment segment);

        void SelectControlLine(IUIFreeFormElementPoint point);

        IEnumerable<IUIFreeFormElementPoint> GetPointsOnSelectedLines();

        /// <summary>
        /// This overload selects a sequence of points, unlike the single-point SelectPoint.
        /// </summary>
        void SelectPoint(IEnumerable<IUIFreeFormElementPoint> points);

        /// <summary>
        /// GetRepaintPoint takes the point being dragged and returns a sequence of points.
        /// </summary>
        IEnumerable<IUIFreeFormElementPoint> GetRepaintPoint(IUIFreeFormElementPoint dragingPoint);

        bool CanClosePath();

        IEnumerable<IFreeFormSegment> GetSelectedSegments();

        bool CanOpenPath();

        void ClosePath();

        void OpenPath();

        void MoveSymmetricalPoint(IUIFreeFormElementPoint point);

        void SetSegmentType(FreeFormSegmentType freeFormSegmentType);

        IEnumerable<IUIFreeFormElementPoint> GetSelectedPoints();

        void DeselectPoint(IUIFreeFormElementPoint point, IFreeFormSegment segment, HashSet<IUIFreeFormElementPoint> selectedPoints);
    }
}
