/*
 * Selection manager contract. It holds the selected IScanCanvasObject items and their
 * SelectionGroup, tracks SelectionState and raises SelectionStateChanged, and offers select,
 * deselect, move, update and remove operations.
 */
namespace ScanCanvas.Selection
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using static ScanCanvas.Geometry.UnitConverter;

    public interface ISelectionManager : IManagerBase
    {
        /// <summary>
        /// Items is an IList of the selection, with Count beside it.
        /// </summary>
        IList<IScanCanvasObject> Items { get; }

        int Count { get; }

        ISelectionGroup SelectionGroup { get; }

        SelectionState SelectionState { get; set; }

        IUISelectionFrame SelectionFrame { get; }

        SelectingFrameOn FrameOn { get; set; }

        event EventHandler SelectionStateChanged;

        void Clear();

        void SelectAll();

        void Reselect();

        /// <summary>
        /// The single-object select methods return bool, while the params overload of Select
        /// returns nothing.
        /// </summary>
        bool SelectAndClear(IScanCanvasObject obj);

        bool Select(IScanCanvasObject obj);

        /// <summary>
        /// The params overloads accept any number of objects, including none.
        /// </summary>
        void Select(params IScanCanvasObject[] objects);

        bool SelectAndEdit(IScanCanvasObject obj);

        /// <summary>
        /// Deselect takes params objects and still returns a bool.
        /// </summary>
        bool Deselect(params IScanCanvasObject[] objects);

        void Remove();

        bool IsSelected(IScanCanvasObject obj);

        bool IsSelectedGroup(IScanCanvasObject obj);

        void Update();

        void Update(IEnumerable<IScanCanvasObject> objects);

        void HideSelectionFrameWhenMulipleSelection();

        void ShowSelectionFrameWhenMulipleSelection();

        /// <summary>
        /// Remove with no argument and Remove with one object are separate overloads; RemoveObject
        /// is a further, distinct member.
        /// </summary>
        void Remove(IScanCanvasObject obj);

        void RemoveObject(IScanCanvasObject scanCanvasObject);

        /// <summary>
        /// Moves take a Unit from UnitConverter, so the same numbers mean different distances in
        /// different units.
        /// </summary>
        void Move(double x, double y, Unit unit);

        /// <summary>
        /// The fixed-distance moves come in a two-axis form and single-axis X and Y forms.
        /// </summary>
        void MoveWithFixedDistance(double x, double y, Unit unit);

        void MoveWithFixedDistanceX(double x, Unit unit);

        void MoveWithFixedDistanceY(double y, Unit unit);

        void UpdateSelectionState();

        void DeselectLockedObject();

        IResizeToolTip ResizeToolTip { get; }

        void Zoom();

        /// <summary>
        /// StopUpdating returns an IDisposable, so callers can scope it with a using statement.
        /// </summary>
        IDisposable StopUpdating();
    }
}
