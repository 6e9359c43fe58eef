using System.Collections.Generic;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// Creates groups, keeps every group of the canvas, and groups and ungroups objects.
    /// </summary>
    public interface IGroupManager : IManagerBase
    {
        /// <summary>
        /// Every group that was created and not removed.
        /// </summary>
        ICollection2<IGroup> Items { get; }

        /// <summary>
        /// The selection, handled as one object; set up by <see cref="InitSelectionGroup"/>.
        /// </summary>
        ISelectionGroup TempGroup { get; }

        event GroupStartEditEventHandler OnStartEdit;

        event GroupEndEditEventHandler OnEndEdit;

        IGroup Create(string name, bool isAsset, bool needMessage, GroupType groupType = GroupType.Asset, RhinestoneArrrangementParam arrangeParam = null);

        IGroup Create(string name, bool isAsset, bool needMessage, IScanCanvasObject obj);

        void RemoveFromGroupTree(IScanCanvasObject obj);

        /// <summary>
        /// The group that holds the object directly, or null.
        /// </summary>
        IGroup FindGroup(IScanCanvasObject obj);

        /// <summary>
        /// The selection if it holds the object, else the group that holds it.
        /// </summary>
        IMultipleObjects FindMultipleObjects(IScanCanvasObject obj);

        IGroup FindRootGroup(IScanCanvasObject obj);

        IGroup Find(int id);

        void StartEdit(IGroup group);

        void EndEdit();

        IGroup Grouping(string name, bool isAsset, List<IScanCanvasObject> target, GroupType groupType = GroupType.Asset);

        List<IScanCanvasObject> Ungrouping(IGroup group);

        IGroup FastGrouping(string name, bool isAsset, List<IScanCanvasObject> target, GroupType groupType = GroupType.Asset);

        void Remove(IGroup group);

        void Remove(IList<IGroup> group);

        void Clear();

        void InitSelectionGroup();
    }
}
