/*
 * Switches between normal editing and editing inside a group, keeping the edit mode, the selection
 * and the group manager in step. Entering a group clears the selection, sets a GroupEditMode and
 * calls StartEdit; leaving clears the selection, restores NormalEditMode and calls EndEdit.
 */
namespace ScanCanvas.EditMode
{
    /// <summary>
    /// エディターとしての動作(通常編集とグループ内編集)を切り替えるクラスです。
    /// </summary>
    public class EditModeManager : IEditModeManager
    {
        private readonly IManager mManager;

        /// <summary>
        /// 現在の編集モードを取得または設定します。
        /// </summary>
        public IEditMode EditMode { get; set; }

        /// <summary>
        /// trueの間はグループ内編集を終了しません。
        /// </summary>
        public bool ProhibitEnd { get; set; }

        /// <param name="manager">所属するManager</param>
        public EditModeManager(IManager manager)
        {
            mManager = manager;
            EditMode = new NormalEditMode();
        }

        /// <summary>
        /// 指定のグループの中を編集する状態にし、指定のオブジェクトを選択します。
        /// </summary>
        public void StartGroupEditor(IScanCanvasObject obj, IGroup group)
        {
            // Selecting comes after entering the group, since entering clears the selection. With
            // a null group the editor is left instead, and obj is still selected.
            StartGroupEditor(group, true);
            if (obj != null)
            {
                mManager.SelectionManager.Select(obj);
            }
        }

        /// <summary>
        /// 指定のグループの中を編集する状態にします。nullの場合はグループ内編集を終了します。
        /// </summary>
        public void StartGroupEditor(IGroup group, bool needClear = true)
        {
            if (group == null)
            {
                EndGroupEditor();
                return;
            }
            if (needClear)
            {
                mManager.SelectionManager.Clear();
            }
            EditMode = new GroupEditMode(group);
            mManager.GroupManager.StartEdit(group);
        }

        /// <summary>
        /// グループ内編集を終了し、選択を解除します。ProhibitEndの間は何もしません。
        /// </summary>
        public void EndGroupEditor()
        {
            // Leaving while not in a group, or while ProhibitEnd is set, changes nothing, the
            // selection included.
            if (ProhibitEnd || EditMode.Group == null)
            {
                return;
            }
            mManager.SelectionManager.Clear();
            EditMode = new NormalEditMode();
            mManager.GroupManager.EndEdit();
        }
    }
}
