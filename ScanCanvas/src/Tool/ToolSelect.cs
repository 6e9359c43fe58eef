using ScanCanvas.EditMode;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// 選択ツールです。A click on an object selects what the edit mode makes of it (the group
    /// at the top level, a member inside the group being edited) and starts moving the
    /// selection; Shift or Ctrl toggles it instead. A press on empty canvas clears the selection
    /// and starts a selection by frame.
    /// </summary>
    public class ToolSelect : ToolBase
    {
        /// <param name="owner">親のツールマネージャー</param>
        public ToolSelect(IToolManager owner) : base(owner)
        {
        }

        /// <inheritdoc/>
        protected override string GetName() => "Select";

        /// <summary>
        /// The object to select for a click on obj; a click outside the group being edited ends
        /// the group edit first.
        /// </summary>
        IScanCanvasObject Target(IScanCanvasObject obj)
        {
            var target = Manager.EditModeManager.EditMode.GetSelectionObject(Manager, obj);
            if (target == null && Manager.EditModeManager.EditMode.Group != null)
            {
                Manager.EditModeManager.EndGroupEditor();
                target = Manager.EditModeManager.EditMode.GetSelectionObject(Manager, obj);
            }
            return target;
        }

        static bool ToggleKey => (Global.InputDevices?.Keyboard?.Shift ?? false) || (Global.InputDevices?.Keyboard?.Control ?? false);

        /// <summary>
        /// オブジェクト上で左ボタンが押されたときの処理です。
        /// </summary>
        public void ObjectMouseLeftButtonDown(IScanCanvasObject obj, SCMouseEventArgs e)
        {
            if (Manager.ElementManager.IsActive())
            {
                if (Manager.ElementManager.FreeForm == obj)
                {
                    return;
                }
                Manager.ElementManager.EndMode();
            }
            var target = Target(obj);
            if (target == null || target.Locked)
            {
                return;
            }
            var selection = Manager.SelectionManager;
            if (ToggleKey)
            {
                if (selection.IsSelected(target))
                {
                    selection.Deselect(target);
                    e.Handled = true;
                    return;
                }
                selection.Select(target);
            }
            else if (!selection.IsSelected(target))
            {
                selection.SelectAndClear(target);
            }
            if (selection.IsSelected(target))
            {
                Manager.DragDropManager.BeginDragFreeForm(e.CanvasPosition.X, e.CanvasPosition.Y, target);
            }
            e.Handled = true;
        }

        /// <summary>
        /// オブジェクト上で右ボタンが押されたときの処理です。選択されていないオブジェクトは選択し直します。
        /// </summary>
        public void ObjectMouseRightButtonDown(IScanCanvasObject obj, SCMouseEventArgs e)
        {
            var target = Target(obj);
            if (target == null || target.Locked)
            {
                return;
            }
            if (!Manager.SelectionManager.IsSelected(target))
            {
                Manager.SelectionManager.SelectAndClear(target);
            }
            Manager.MessageCenter.Send(new SelectionMessage_MouseRightButtonDown());
            e.Handled = true;
        }

        /// <summary>
        /// A double click on a group opens it for editing; on a text it opens the text for
        /// typing; on a path it starts the edit of its points.
        /// </summary>
        public void ObjectMouseDoubleClick(IScanCanvasObject obj, SCMouseEventArgs e)
        {
            var target = Target(obj);
            if (target == null || target.Locked)
            {
                return;
            }
            var group = target.AsGroup();
            if (group != null)
            {
                Manager.EditModeManager.StartGroupEditor(group, true);
                var inner = Manager.EditModeManager.EditMode.GetSelectionObject(Manager, obj);
                if (inner != null)
                {
                    Manager.SelectionManager.Select(inner);
                }
            }
            else if (target is IFreeForm text && text.IsTextObject)
            {
                Manager.TextObjectCanvasManager.Edit(text);
            }
            else if (target is IFreeForm form && !form.IsImage && !form.IsTextObject)
            {
                Manager.SelectionManager.Clear();
                Manager.ElementManager.Select(form, true);
            }
            e.Handled = true;
        }

        /// <inheritdoc/>
        protected override void DoMouseLDown()
        {
            Manager.ElementManager.EndMode();
            if (!Shift && !Control && Owner.CanClearSelection())
            {
                Manager.ClearSelection();
            }
            Owner.StartSelecting(MouseEventArgs);
        }

        /// <inheritdoc/>
        protected override void DoMouseLUp()
        {
            Owner.EndSelecting(MouseEventArgs);
        }
    }
}
