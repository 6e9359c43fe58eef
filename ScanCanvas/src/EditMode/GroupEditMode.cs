/*
 * Maps any object to the child of the edited group that holds it, so selection inside the group
 * works on whole children, and selects every visible, unlocked child of that group.
 */
using System.Linq;

namespace ScanCanvas.EditMode
{
    /// <summary>
    /// グループの直下のオブジェクトを単位に選択するグループ内の編集モードです。
    /// </summary>
    public class GroupEditMode : IEditMode
    {
        /// <summary>
        /// 編集中のグループを取得します。
        /// </summary>
        public IGroup Group { get; }

        /// <param name="group">編集するグループ</param>
        public GroupEditMode(IGroup group)
        {
            Group = group;
        }

        /// <summary>
        /// 指定のオブジェクトを含む、編集中のグループ直下のオブジェクトを取得します。グループの外のオブジェクトはnullです。
        /// </summary>
        public IScanCanvasObject GetSelectionObject(IManager manager, IScanCanvasObject obj)
        {
            var current = obj;
            while (current != null)
            {
                // The walk goes up one container at a time. For an object in a subgroup S of the
                // edited group, the first container is S, then S's container is the group, so S is
                // returned.
                var container = manager.FindContainer(current);
                if (container == null || container is ILayer)
                {
                    return null;
                }
                if (container == Group)
                {
                    return current;
                }
                current = container as IScanCanvasObject;
            }
            return null;
        }

        /// <summary>
        /// 編集中のグループの、表示中でロックされていないオブジェクトをすべて選択します。
        /// </summary>
        public void SelectAll(IManager manager)
        {
            manager.SelectionManager.Select(Group.Items.Items.Where(o => o.Visible && !o.Locked).ToArray());
        }
    }
}
