/*
 * One editable point of a free form in the UI. It knows its IFreeForm, the path figure, related
 * segments and point relations, whether it is a control point, its coordinate, selection and
 * visibility, and the control lines attached to it.
 */
namespace ScanCanvas.Selection
{
    using System.Collections.Generic;
    using ScanCanvas.Figure;
    using static ScanCanvas.Geometry.UnitConverter;
    using ScanCanvas.Structures;

    public interface IUIFreeFormElementPoint
    {
        IFreeForm FreeForm { get; }

        PathSegmentCollection Figure { get; }

        FreeFormPointRelationList Segments { get; }

        /// <summary>
        /// RelationPoints and OppositePoints are HashSets, so each FreeFormPointRelation appears at
        /// most once in each.
        /// </summary>
        HashSet<FreeFormPointRelation> RelationPoints { get; }

        HashSet<FreeFormPointRelation> OppositePoints { get; }

        bool IsControlPoint { get; }

        /// <summary>
        /// Coordinate and Point are separate DoublePoint properties.
        /// </summary>
        DoublePoint Coordinate { get; }

        bool IsSelected { get; }

        IList<IUIFreeFormBezierControlLine> Lines { get; }

        /// <summary>
        /// MoveBy takes a Unit, so x and y are read in that unit.
        /// </summary>
        void MoveBy(double x, double y, Unit unit);

        DoublePoint Point { get; }

        IFreeFormSegment GetSelectionSegment();

        void SetSelected(bool isSelected);

        /// <summary>
        /// IsVisible is write-only here.
        /// </summary>
        bool IsVisible { set; }

        void Update();
    }
}
