/*
 * Writes a list of groups into a GroupSection and reads it back into an id-keyed dictionary of
 * FcmxGroup. Each group becomes one GroupOrRhinestoneGroup wrapper, with exactly one of its three
 * fields filled according to the group's runtime class. UpdateCollectableId then moves the shared
 * collectable id counter past the loaded ids.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Collections;
using ScanCanvas.Fcmx;
using Fcmxcore;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    public static class FcmxGroupSection
    {
        public static GroupSection ToXml(IManager manager, IList<IGroup> groupList)
        {
            var groupSection = new GroupSection();

            foreach (var group in groupList)
            {
                var g = new GroupSection.Types.GroupOrRhinestoneGroup();

                // RhinestoneGroup is tested first and SpecialGroup second; anything else falls
                // through to the plain Group field.
                if (group is Rhinestone.RhinestoneGroup)
                {
                    g.RhinestoneGroup = FcmxRhinestoneGroup.ToXml(manager, group as Rhinestone.RhinestoneGroup);
                }
                else if (group is Group.SpecialGroup)
                {
                    g.SpecialGroup = FcmxGroup.ToXml(manager, group as Group.SpecialGroup);
                }
                else
                {
                    g.Group = FcmxGroup.ToXml(manager, group);
                }

                groupSection.Group.Add(g);
            }

            return groupSection;
        }

        public static Dictionary<int, FcmxGroup> FromXml(GroupSection group)
        {
            return LoadGroups(group);
        }

        /// <summary>
        /// Moves the counter past every loaded id. For example, keys {3, 7, 12} set it to 13. Null
        /// or empty input leaves it unchanged.
        /// </summary>
        public static void UpdateCollectableId(Dictionary<int, FcmxGroup> groupDic)
        {
            if (groupDic == null || groupDic.Count == 0)
                return;

            // Keys.Max() would throw on an empty collection, which is why the count is checked
            // first.
            CollectableBase.ForceSetMaxCollectableId(groupDic.Keys.Max() + 1);
        }

        private static Dictionary<int, FcmxGroup> LoadGroups(GroupSection groupSection)
        {
            var dic = new Dictionary<int, FcmxGroup>();

            // Each of the three fields is tested on its own, so a wrapper carrying several kinds
            // yields several entries.
            foreach (var gr in groupSection.Group)
            {
                if (gr.Group != null)
                {
                    var g = FcmxGroup.FromXml(gr.Group);

                    // Dictionary.Add throws ArgumentException when two entries share a GroupId,
                    // which aborts the whole load.
                    dic.Add(g.GroupId, g);
                }

                if (gr.SpecialGroup != null)
                {
                    var g = FcmxGroup.FromXml(gr.SpecialGroup);
                    dic.Add(g.GroupId, g);
                }

                if (gr.RhinestoneGroup != null)
                {
                    var g = FcmxRhinestoneGroup.FromXml(gr.RhinestoneGroup);
                    dic.Add(g.GroupId, g);
                }
            }

            return dic;
        }
    }
}
