/*
 * Converts groups between the live canvas model and the protobuf Group and SpecialGroup messages,
 * and rebuilds groups when a file is loaded. On save, the static ToXml overloads read an IGroup
 * and ask the manager's GroupManager for the enclosing group, which becomes ParentGroupId. On
 * load, FromXml turns a message into an immutable FcmxGroup, and CreateGroup later materialises it
 * through the group manager, keeping the saved id. A group with no parent is recorded with
 * NoGroupId.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Collections;
using ScanCanvas.Fcmx;
using Fcmxcore;
using ScanCanvas.Figure;
using ScanCanvas.Group;

namespace ScanCanvas.Fcmx
{
    public class FcmxGroup
    {
        /// <summary>
        /// Id of the saved group; CreateGroup forces the new live group to take this value.
        /// </summary>
        public int GroupId { get; }

        /// <summary>
        /// Id of the enclosing group, or NoGroupId (-1) when FindGroup found none; CreateGroup does
        /// not apply it.
        /// </summary>
        public int ParentGroupId { get; }

        public string Name { get; }

        public double RotationAngle { get; }

        public bool Lock { get; }

        public bool Visible { get; }

        public bool Asset { get; }

        /// <summary>
        /// Stays Asset unless the full constructor is given another type; FromXml for plain Group
        /// messages relies on that default.
        /// </summary>
        public GroupType GroupType { get; } = GroupType.Asset;

        /// <summary>
        /// Written to ParentGroupId for top-level groups so that -1, not a real id, marks the
        /// absence of a parent.
        /// </summary>
        public const int NoGroupId = -1;

        public FcmxGroup(IManager manager, IGroup group)
        {
            GroupId = group.Id;

            // FindGroup is passed the child itself, and its result is treated as the parent; a
            // null result means the group sits at the top level.
            var parentGroup = manager.GroupManager.FindGroup(group);
            ParentGroupId = parentGroup == null ? NoGroupId : parentGroup.Id;

            Name = group.Name;
            RotationAngle = group.Angle;
            Lock = group.Locked;
            Visible = group.Visible;
            Asset = group.IsAsset;
        }

        /// <summary>
        /// The type argument defaults to Asset, so only the special-group loader needs to pass it.
        /// </summary>
        public FcmxGroup(
            int groupId,
            int parentGroupId,
            string name,
            double rotationAngle,
            bool locked,
            bool visible,
            bool asset,
            GroupType type = GroupType.Asset)
        {
            GroupId = groupId;
            ParentGroupId = parentGroupId;
            Name = name;
            RotationAngle = rotationAngle;
            Lock = locked;
            Visible = visible;
            Asset = asset;
            GroupType = type;
        }

        /// <summary>
        /// Builds the same values as the IGroup constructor, but writes them straight into a
        /// protobuf message instead of an FcmxGroup.
        /// </summary>
        public static Fcmxcore.Group ToXml(IManager manager, IGroup group)
        {
            var groupId = group.Id;

            var parentGroup = manager.GroupManager.FindGroup(group);
            var parentGroupId = parentGroup == null ? NoGroupId : parentGroup.Id;

            var name = group.Name;
            var rotationAngle = group.Angle;
            var lockGroup = group.Locked;
            var visible = group.Visible;
            var asset = group.IsAsset;

            return new Fcmxcore.Group
            {
                GroupId = groupId,
                ParentGroupId = parentGroupId,
                Name = name,
                RotationAngle = rotationAngle,
                Lock = lockGroup,
                Visible = visible,
                Asset = asset
            };
        }

        /// <summary>
        /// Produces the special-group message, with the same shared fields as the plain overload
        /// plus a GroupType tag derived from the runtime class.
        /// </summary>
        public static Fcmxcore.SpecialGroup ToXml(IManager manager, Group.SpecialGroup group)
        {
            var groupId = group.Id;

            var parentGroup = manager.GroupManager.FindGroup(group);
            var parentGroupId = parentGroup == null ? NoGroupId : parentGroup.Id;

            var name = group.Name;
            var rotationAngle = group.Angle;
            var lockGroup = group.Locked;
            var visible = group.Visible;
            var asset = group.IsAsset;

            var specialGroup = new Fcmxcore.SpecialGroup
            {
                GroupId = groupId,
                ParentGroupId = parentGroupId,
                Name = name,
                RotationAngle = rotationAngle,
                Lock = lockGroup,
                Visible = visible,
                Asset = asset
            };

            // Only PathFittingGroup is tagged Pathfitting; every other SpecialGroup subtype is
            // written as Imagecrop.
            if (group is Group.PathFittingGroup)
            {
                specialGroup.GroupType = Fcmxcore.SpecialGroup.Types.GroupType.Pathfitting;
            }
            else
            {
                specialGroup.GroupType = Fcmxcore.SpecialGroup.Types.GroupType.Imagecrop;
            }

            return specialGroup;
        }

        internal static FcmxGroup FromXml(Fcmxcore.Group group)
        {
            return new FcmxGroup(group.GroupId, group.ParentGroupId, group.Name, group.RotationAngle, group.Lock, group.Visible, group.Asset);
        }

        internal static FcmxGroup FromXml(Fcmxcore.SpecialGroup group)
        {
            // Reading back, Pathfitting maps to GroupType.PathFitting and every other tag maps to
            // GroupType.Vectorizing.
            var groupType = group.GroupType == Fcmxcore.SpecialGroup.Types.GroupType.Pathfitting ? GroupType.PathFitting : GroupType.Vectorizing;
            return new FcmxGroup(group.GroupId, group.ParentGroupId, group.Name, group.RotationAngle,
                group.Lock, group.Visible, group.Asset, groupType);
        }

        /// <summary>
        /// Virtual so that subclasses loaded from other message kinds can build their own group.
        /// </summary>
        public virtual IGroup CreateGroup(FcmxFile fcmxFile, IGroupManager groupManager)
        {
            IGroup group = null;

            // The group is created inside fcmxFile.Invoke, and the lines after it use the captured
            // variable. They depend on the delegate having run before Invoke returns, because
            // group is null until then.
            fcmxFile.Invoke(() =>
            {
                group = groupManager.Create(Name, Asset, true, GroupType);
            });

            // Forces the saved id so that pieces and child groups that refer to this group by
            // GroupId or ParentGroupId still match after loading.
            group.ForceSetId(GroupId);
            group.Locked = Lock;
            group.Visible = Visible;
            group.Angle = RotationAngle;

            return group;
        }
    }
}
