using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// The selection, handled as one object: edits apply to every selected object, and each can
    /// be vetoed by a preview message.
    /// </summary>
    public interface ISelectionGroup : IMultipleObjects
    {
        int Add(IScanCanvasObject obj);

        void Remove(IScanCanvasObject obj);

        /// <summary>
        /// Gives the members back their rotation and empties the selection.
        /// </summary>
        void Clear();

        void Init();

        void UpdateItems();

        void StretchBySizeX(double width, PointPosition pos, UnitConverter.Unit unit);

        void StretchBySizeY(double height, PointPosition pos, UnitConverter.Unit unit);

        void MoveAll(double x, double y, UnitConverter.Unit unit);

        void FlipHorizontalAll();

        void FlipVerticalAll();

        void AlignFreeForm(FreeFormAlignment.Position pos);

        void DistributeFreeForm(FreeFormAlignment.Position pos, double? spacing);

        void BeginDragDropMoving();

        void EndDragDropMoving();

        Rect BoundsForMove();

        void PostChangeProperty(ChangePropOperation op);
    }
}
