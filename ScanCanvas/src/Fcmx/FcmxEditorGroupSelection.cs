/*
 * Records which group, if any, is open for editing, as its id, with NoGroupId standing for none. A
 * null group maps to NoGroupId both in the constructor and in ToXml.
 */
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public class FcmxEditorGroupSelection
    {
        /// <summary>
        /// Sentinel for "no group". FcmxFile.SelectEditingGroup skips the group lookup when it sees
        /// this value.
        /// </summary>
        public const int NoGroupId = -1;

        public int GroupId { get; }

        public FcmxEditorGroupSelection(IGroup group)
        {
            this.GroupId = group != null ? group.Id : NoGroupId;
        }

        /// <summary>
        /// Used by FromXml to keep the stored id as it is, including NoGroupId.
        /// </summary>
        FcmxEditorGroupSelection(int groupId)
        {
            this.GroupId = groupId;
        }

        /// <summary>
        /// xml化
        /// </summary>
        public static EditorGroupSelection ToXml(IGroup group)
        {
            int groupId = (group != null) ? group.Id : NoGroupId;
            return new EditorGroupSelection
            {
                GroupId = groupId
            };
        }

        /// <summary>
        /// 復元
        /// </summary>
        internal static FcmxEditorGroupSelection FromXml(EditorGroupSelection group)
        {
            return new FcmxEditorGroupSelection(group.GroupId);
        }


    }
}
