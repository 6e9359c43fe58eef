/*
 * Passes selection requests from the UI to the selection manager. It adds a Clear before selecting
 * where the whole selection is replaced, and ends element editing before selecting everything.
 * CheckSpecialGroup walks every special group, dissolving incomplete ones and lifting any selected
 * member up to its group.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Group;
using ScanCanvas.Messages;

namespace ScanCanvas.UIOperationImplementer
{
    /// <summary>
    /// 選択操作機能を実装したクラスです。
    /// </summary>
    public class SelectionImplementer : UIOperationImplementerBase
    {
        /// <summary>
        /// 指定のオブジェクトを選択に加えます。
        /// </summary>
        public void Select(params IScanCanvasObject[] objects)
        {
            Manager.SelectionManager.Select(objects);
        }

        /// <summary>
        /// 選択を指定のオブジェクトに替えます。
        /// </summary>
        public void Selects(IEnumerable<IScanCanvasObject> objects)
        {
            // ToArray turns the sequence into the params array that ClearAndSelect takes.
            ClearAndSelect(objects.ToArray());
        }

        /// <summary>
        /// 選択を解除してから指定のオブジェクトを選択します。
        /// </summary>
        public void ClearAndSelect(params IScanCanvasObject[] objects)
        {
            // Clearing first makes the given objects the whole selection, unlike Select, which
            // only adds.
            Manager.SelectionManager.Clear();
            Manager.SelectionManager.Select(objects);
        }

        /// <summary>
        /// 指定のオブジェクトの選択を解除します。
        /// </summary>
        public void Deselect(IScanCanvasObject[] objects)
        {
            Manager.SelectionManager.Deselect(objects);
        }

        /// <summary>
        /// オブジェクトを、それを含むグループの編集に入って選択します。
        /// </summary>
        public bool SelectAndEdit(IScanCanvasObject obj)
        {
            return Manager.SelectionManager.SelectAndEdit(obj);
        }

        /// <summary>
        /// 要素編集を終え、すべてのオブジェクトを選択します。
        /// </summary>
        public void SelectAll()
        {
            // Element editing ends before everything is selected.
            Manager.ElementManager.EndMode();
            Manager.SelectionManager.SelectAll();
        }

        /// <summary>
        /// すべての選択を解除します。
        /// </summary>
        public void ClearSelection()
        {
            Manager.ClearSelection();
        }

        /// <summary>
        /// 選択枠と選択状態を現在の選択に合わせ、ライブラリからの選択の変化を知らせます。
        /// </summary>
        public void SetSelectionStatus()
        {
            // The frame and the selection state are refreshed before the message goes out, so
            // receivers see the updated selection.
            Manager.SelectionManager.Update();
            Manager.SelectionManager.UpdateSelectionState();
            Manager.MessageCenter.Send(new SelectionMessage_ChangedByLibray());
        }

        /// <summary>
        /// 選択枠を作り直し、選択の変化を知らせます。
        /// </summary>
        public void ForceUpdateSelection()
        {
            Manager.SelectionManager.Reselect();
            Manager.MessageCenter.Send(new SelectionMessage_Changed());
        }

        /// <summary>
        /// Special groups that lost a member are dissolved; a selected member of an intact
        /// special group is replaced by the group.
        /// </summary>
        public void CheckSpecialGroup()
        {
            // ToList takes a snapshot, since groups are ungrouped during the loop.
            foreach (var g in Manager.GetAllObjects<SpecialGroup>().ToList())
            {
                // A PathFittingGroup is broken when its text or path form is null, and an
                // ImageCropGroup when its image or path form is; any other special group never
                // counts as broken.
                bool broken = g is PathFittingGroup fitting
                    ? fitting.TextFreeForm == null || fitting.PathFreeForm == null
                    : g is ImageCropGroup crop && (crop.ImageFreeForm == null || crop.PathFreeForm == null);
                if (broken)
                {
                    Manager.SelectionManager.Deselect(g);
                    g.Ungrouping();
                    continue;
                }
                // Only the group's direct items are checked; if any are selected, they are
                // deselected and the group is selected in their place.
                var members = g.Items.Items.Where(Manager.SelectionManager.IsSelected).ToArray();
                if (members.Length > 0)
                {
                    Manager.SelectionManager.Deselect(members);
                    Manager.SelectionManager.Select(g);
                }
            }
        }
    }
}
