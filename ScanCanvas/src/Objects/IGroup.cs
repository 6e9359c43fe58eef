using System.Collections.Generic;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// A group of objects kept in a layer or in another group.
    /// </summary>
    public interface IGroup : IMultipleObjects, IBaseSCObjectContainer
    {
        /// <summary>
        /// An asset is selected and edited as a whole.
        /// </summary>
        bool IsAsset { get; set; }

        /// <summary>
        /// Index in the container, or -1.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// The top-most drawing order of the figures inside.
        /// </summary>
        int ZIndex { get; }

        /// <summary>
        /// Set while the group moves between containers, so it is not torn down on the way.
        /// </summary>
        bool ChildLock { get; set; }

        /// <summary>
        /// Puts the members into the group's container and removes the group.
        /// </summary>
        void Ungrouping();

        void ResetAngle();

        /// <summary>
        /// Ungroups when one member or none is left.
        /// </summary>
        void RemoveIfEmpty();

        /// <summary>
        /// Removes a member even from a locked or edited group, without putting it back into the
        /// parent container.
        /// </summary>
        void RemoveForce(IScanCanvasObject obj);

        /// <summary>
        /// Removes a member without ending group editing when one member is left.
        /// </summary>
        void RemoveWithout1Check(IScanCanvasObject obj);

        /// <summary>
        /// Bounds of the members as drawn, widened by half the stroke when asked.
        /// </summary>
        Rect GetBorderRect(bool withStroke);

        bool HasLockedObject();

        void LockIfAllChildrenAreLocked();

        void HideIfAllChildrenHide();

        bool Contains(IFreeForm freeForm);

        IList<IGroup> GetChildGroup();

        /// <summary>
        /// Makes the group's visibility and lock follow its members.
        /// </summary>
        void CheckGroupStatus();

        bool HasReadyMadeRhinestoneGroup();

        bool HasRhinestoneContents();

        bool HasRhinestoneGroup();

        bool HasRhinestoneFreeForm();
    }
}
