/*
 * Keeps the selected canvas objects as the members of the group manager's temporary selection
 * group, and keeps one selection frame on the selection canvas in step with them. Select, Deselect
 * and Clear change the members. Changes that alter the set go through Changed, which drops the
 * frame, rebuilds it through Update and sends a SelectionMessage_Changed; moves and quiet removals
 * only call Update. Update redraws the frame and then recomputes SelectionState, whose setter
 * raises SelectionStateChanged only when the state really differs. StopUpdating holds Update back:
 * while any returned Resumer is undisposed, calls are only recorded, and one Update runs when the
 * last one is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Messages;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 選択操作を実装したクラスです。The selected objects live in the group manager's selection
    /// group; one selection frame is drawn around them on the selection canvas.
    /// </summary>
    public class SelectionManager : ManagerBase, ISelectionManager
    {
        /// <summary>
        /// The selection canvas, handed to the frame factory and read for the resize tooltip; it
        /// may be null, since ResizeToolTip reads it with a null-conditional.
        /// </summary>
        private readonly ISelectionCanvasContainer mCanvas;
        private SelectionState mSelectionState;
        /// <summary>
        /// Number of StopUpdating scopes not yet disposed; while it is above zero, Update only sets
        /// mUpdatePending.
        /// </summary>
        private int mStopCount;
        /// <summary>
        /// Set when an Update was skipped during a stop; the Resumer that brings mStopCount back to
        /// zero clears it and runs the update.
        /// </summary>
        private bool mUpdatePending;
        /// <summary>
        /// Read only by UpdateFrame, which shows the frame as lines only when this is set and more
        /// than one object is selected.
        /// </summary>
        private bool mLineOnlyWhenMultiple;

        /// <param name="canvas">選択枠を描くキャンバス</param>
        public SelectionManager(ISelectionCanvasContainer canvas)
        {
            mCanvas = canvas;
        }

        /// <summary>
        /// 選択状態の変化イベントです。
        /// </summary>
        public event EventHandler SelectionStateChanged;

        /// <summary>
        /// 選択中のオブジェクトの一覧(コピー)を取得します。
        /// </summary>
        public IList<IScanCanvasObject> Items => SelectionGroup?.Items.Items.ToList() ?? new List<IScanCanvasObject>();

        /// <summary>
        /// 選択中のオブジェクトの数を取得します。
        /// </summary>
        public int Count => SelectionGroup?.Items.Count ?? 0;

        /// <summary>
        /// 選択中のオブジェクトをまとめるグループを取得します。
        /// </summary>
        public ISelectionGroup SelectionGroup => Owner?.GroupManager?.TempGroup;

        /// <summary>
        /// 選択状態を取得または設定します。
        /// </summary>
        public SelectionState SelectionState
        {
            get { return mSelectionState; }
            set
            {
                // The event fires only on a real change, so repeated Update calls with the same
                // count raise it at most once.
                if (mSelectionState == value)
                {
                    return;
                }
                mSelectionState = value;
                SelectionStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 選択枠を取得します。何も選択していない場合はnullです。
        /// </summary>
        public IUISelectionFrame SelectionFrame { get; private set; }

        /// <summary>
        /// 選択枠のどの部分を操作中かを取得または設定します。
        /// </summary>
        public SelectingFrameOn FrameOn { get; set; }

        /// <summary>
        /// 拡大縮小中のサイズ表示を取得します。
        /// </summary>
        public IResizeToolTip ResizeToolTip => mCanvas?.ResizeToolTip;

        /// <summary>
        /// すべての選択を解除します。
        /// </summary>
        public void Clear()
        {
            // Without the owner's group manager there is no selection group, and nothing is
            // updated or sent.
            if (SelectionGroup == null)
            {
                return;
            }
            // Count is read before clearing, so clearing an empty selection sends no message and
            // only refreshes the frame and the state.
            bool changed = Count > 0;
            SelectionGroup.Clear();
            SelectionGroup.Init();
            if (changed)
            {
                Changed();
            }
            else
            {
                // Even when nothing was removed, the frame and the state are brought in line with
                // the empty group.
                Update();
            }
        }

        /// <summary>
        /// 編集モードに従い、すべてのオブジェクトを選択します。
        /// </summary>
        public void SelectAll()
        {
            Owner.EditModeManager.EditMode.SelectAll(Owner);
        }

        /// <summary>
        /// 選択中のオブジェクトを選択し直し、選択枠を作り直します。
        /// </summary>
        public void Reselect()
        {
            // Items is a copy, so the array outlives Clear; objects that can no longer be selected
            // (locked, hidden, or in a locked or hidden layer) are left out when they are selected
            // again.
            var items = Items.ToArray();
            Clear();
            Select(items);
        }

        /// <summary>
        /// 選択を解除してから指定のオブジェクトを選択します。
        /// </summary>
        public bool SelectAndClear(IScanCanvasObject obj)
        {
            Clear();
            return Select(obj);
        }

        /// <summary>
        /// Hidden and locked objects, and objects in a locked or hidden layer, cannot be selected.
        /// </summary>
        bool CanSelect(IScanCanvasObject obj)
        {
            // The selection group itself is refused, so it can never become one of its own
            // members.
            if (obj == null || obj is ISelectionGroup || obj.Locked || !obj.Visible)
            {
                return false;
            }
            var layer = obj.ParentLayer;
            // An object with no parent layer is judged only by its own Locked and Visible flags.
            return layer == null || (!layer.Locked && layer.Visible);
        }

        /// <summary>
        /// Adds without touching the frame or sending a message. It also returns true for an object
        /// that is already selected, so callers compare with the membership they saw before to
        /// decide whether to call Changed.
        /// </summary>
        bool InnerSelect(IScanCanvasObject obj)
        {
            if (!CanSelect(obj) || SelectionGroup == null)
            {
                return false;
            }
            // Already a member: success, and the members stay as they are.
            if (SelectionGroup.Items.IndexOf(obj) >= 0)
            {
                return true;
            }
            // A selected member of a group and the group itself are never selected together.
            foreach (var selected in Items)
            {
                // Items is a copy, so removing inside the loop is allowed. Example: with group G
                // selected, selecting its child C drops G; with C selected, selecting G drops C.
                if (Contains(selected, obj) || Contains(obj, selected))
                {
                    SelectionGroup.Remove(selected);
                }
            }
            // ResetChildrenAngle is called before every change of the members, as in Deselect and
            // Remove(obj).
            SelectionGroup.ResetChildrenAngle();
            SelectionGroup.Add(obj);
            return true;
        }

        /// <summary>
        /// 指定のオブジェクトを選択に加えます。
        /// </summary>
        /// <returns>選択できた場合はtrue。ロックされている場合などはfalse。</returns>
        public bool Select(IScanCanvasObject obj)
        {
            // Membership is read before InnerSelect because InnerSelect also succeeds for members;
            // only a new member leads to Changed.
            bool already = SelectionGroup != null && SelectionGroup.Items.IndexOf(obj) >= 0;
            if (!InnerSelect(obj))
            {
                return false;
            }
            if (!already)
            {
                Changed();
            }
            return true;
        }

        /// <summary>
        /// 指定のオブジェクトをまとめて選択に加えます。
        /// </summary>
        public void Select(params IScanCanvasObject[] objects)
        {
            bool changed = false;
            foreach (var o in objects)
            {
                bool already = SelectionGroup != null && SelectionGroup.Items.IndexOf(o) >= 0;
                // Results are collected, so a batch sends at most one Changed. A null entry is
                // skipped because CanSelect refuses it.
                changed |= InnerSelect(o) && !already;
            }
            if (changed)
            {
                Changed();
            }
        }

        /// <summary>
        /// Selecting an object inside a group first opens that group for editing.
        /// </summary>
        public bool SelectAndEdit(IScanCanvasObject obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The container decides the mode: inside a group, that group's editor is started
            // unless it is already the one being edited; in a layer, or with no container, group
            // editing ends.
            var group = Owner.FindContainer(obj) as IGroup;
            if (group != null)
            {
                if (Owner.EditModeManager.EditMode.Group != group)
                {
                    Owner.EditModeManager.StartGroupEditor(group, true);
                }
            }
            else
            {
                Owner.EditModeManager.EndGroupEditor();
            }
            return Select(obj);
        }

        /// <summary>
        /// 指定のオブジェクトの選択を解除します。
        /// </summary>
        /// <returns>いずれかの選択を解除した場合はtrue。</returns>
        public bool Deselect(params IScanCanvasObject[] objects)
        {
            if (SelectionGroup == null)
            {
                return false;
            }
            // Null entries and objects that are not selected are ignored.
            var targets = objects.Where(o => o != null && SelectionGroup.Items.IndexOf(o) >= 0).ToList();
            if (targets.Count == 0)
            {
                // Nothing to deselect: the selection and the frame stay as they are, and no
                // message is sent.
                return false;
            }
            SelectionGroup.ResetChildrenAngle();
            foreach (var o in targets)
            {
                SelectionGroup.Remove(o);
            }
            Changed();
            return true;
        }

        /// <summary>
        /// 選択中のオブジェクトをキャンバスから削除します。
        /// </summary>
        public void Remove()
        {
            // The copy is taken before Clear, so the objects are still known after the selection
            // has been emptied.
            var items = Items;
            Clear();
            foreach (var o in items)
            {
                // Each object's Deselect inside RemoveObject finds nothing to do, because the
                // selection is already empty.
                RemoveObject(o);
            }
        }

        /// <summary>
        /// 指定のオブジェクトの選択を、メッセージを送らずに解除します。
        /// </summary>
        public void Remove(IScanCanvasObject obj)
        {
            // Unlike Deselect, this only calls Update: the frame is kept and no
            // SelectionMessage_Changed is sent.
            if (SelectionGroup != null && SelectionGroup.Items.IndexOf(obj) >= 0)
            {
                SelectionGroup.ResetChildrenAngle();
                SelectionGroup.Remove(obj);
                Update();
            }
        }

        /// <summary>
        /// 指定のオブジェクトを、それを収めるコンテナから削除します。
        /// </summary>
        public void RemoveObject(IScanCanvasObject scanCanvasObject)
        {
            if (scanCanvasObject == null)
            {
                return;
            }
            // Deselected first, so the removed object is no longer a member of the selection
            // group.
            Deselect(scanCanvasObject);
            var container = Owner.FindContainer(scanCanvasObject);
            if (container != null)
            {
                container.Remove(scanCanvasObject);
            }
            else
            {
                // Not in the scene (or already removed): only its figure may remain on the canvas.
                Owner.CanvasManager.Remove(scanCanvasObject.GetFigure());
            }
        }

        /// <summary>
        /// 指定のオブジェクトが選択されているかを確認します。
        /// </summary>
        public bool IsSelected(IScanCanvasObject obj)
        {
            return obj != null && SelectionGroup != null && SelectionGroup.Items.IndexOf(obj) >= 0;
        }

        /// <summary>
        /// 指定のオブジェクトを含むグループが選択されているかを確認します。
        /// </summary>
        public bool IsSelectedGroup(IScanCanvasObject obj)
        {
            // True only when a selected group holds obj at some depth; obj being selected itself
            // does not count, because Contains is false for the same reference.
            return Items.Any(s => s.IsGroup() && Contains(s, obj));
        }

        /// <summary>
        /// Whether obj sits somewhere inside container (a group), at any depth.
        /// </summary>
        static bool Contains(IScanCanvasObject container, IScanCanvasObject obj)
        {
            // A non-group container yields null from AsGroup, and the result is false.
            var group = container?.AsGroup();
            if (group == null || obj == null || ReferenceEquals(container, obj))
            {
                return false;
            }
            // Every member and its descendants are searched, and they are compared by reference,
            // not by equality.
            return group.Items.Items.SelectMany(ManagerExtensions.SelfAndDescendants).Any(o => ReferenceEquals(o, obj));
        }

        /// <summary>
        /// 選択枠を選択中のオブジェクトに合わせます。
        /// </summary>
        public void Update()
        {
            if (mStopCount > 0)
            {
                mUpdatePending = true;
                return;
            }
            // The frame is updated before the state, so SelectionStateChanged handlers see the new
            // frame.
            UpdateFrame();
            UpdateSelectionState();
        }

        /// <summary>
        /// 指定のオブジェクトが選択中の場合に選択枠を合わせます。
        /// </summary>
        public void Update(IEnumerable<IScanCanvasObject> objects)
        {
            // A null list forces the update; otherwise it runs only if at least one of the objects
            // is selected.
            if (objects == null || objects.Any(IsSelected))
            {
                Update();
            }
        }

        /// <summary>
        /// 複数選択のときは選択枠の線だけを表示します。
        /// </summary>
        public void HideSelectionFrameWhenMulipleSelection()
        {
            // Update applies the new flag to the existing frame at once.
            mLineOnlyWhenMultiple = true;
            Update();
        }

        /// <summary>
        /// 複数選択のときも選択枠のハンドルを表示します。
        /// </summary>
        public void ShowSelectionFrameWhenMulipleSelection()
        {
            mLineOnlyWhenMultiple = false;
            Update();
        }

        /// <summary>
        /// 選択中のオブジェクトの左上を指定の位置に移動します。
        /// </summary>
        public void Move(double x, double y, Unit unit)
        {
            // Count is zero also when there is no selection group, so this guards the
            // SelectionGroup calls below.
            if (Count == 0)
            {
                return;
            }
            // Move places the group's top-left at the position, while MoveBy in
            // MoveWithFixedDistance shifts it by an offset. The set is unchanged, so only Update
            // runs.
            SelectionGroup.Move(x, y, unit);
            Update();
        }

        /// <summary>
        /// 選択中のオブジェクトを指定量移動します。
        /// </summary>
        public void MoveWithFixedDistance(double x, double y, Unit unit)
        {
            if (Count == 0)
            {
                return;
            }
            SelectionGroup.MoveBy(x, y, unit);
            Update();
        }

        /// <summary>
        /// 選択中のオブジェクトを水平に指定量移動します。
        /// </summary>
        public void MoveWithFixedDistanceX(double x, Unit unit)
        {
            MoveWithFixedDistance(x, 0, unit);
        }

        /// <summary>
        /// 選択中のオブジェクトを垂直に指定量移動します。
        /// </summary>
        public void MoveWithFixedDistanceY(double y, Unit unit)
        {
            MoveWithFixedDistance(0, y, unit);
        }

        /// <summary>
        /// 選択数と要素編集の状態から選択状態を決めます。
        /// </summary>
        public void UpdateSelectionState()
        {
            // Element editing comes before the count: one selected object whose points are being
            // edited gives ElementSelection, not SingleSelection.
            if (Owner?.ElementManager != null && Owner.ElementManager.IsActive())
            {
                SelectionState = SelectionState.ElementSelection;
            }
            else if (Count == 0)
            {
                SelectionState = SelectionState.NoSelection;
            }
            else if (Count == 1)
            {
                SelectionState = SelectionState.SingleSelection;
            }
            else
            {
                SelectionState = SelectionState.MultiSelection;
            }
        }

        /// <summary>
        /// ロックされたオブジェクトの選択を解除します。
        /// </summary>
        public void DeselectLockedObject()
        {
            // A copy is filtered, so Deselect may change the group; when nothing is locked,
            // Deselect returns false and sends nothing.
            Deselect(Items.Where(o => o.Locked).ToArray());
        }

        /// <summary>
        /// 選択中のオブジェクトが画面に収まるように拡大します。
        /// </summary>
        public void Zoom()
        {
            if (Count == 0)
            {
                return;
            }
            // Zooms to the rectangle of the selection group frame's rotated bounds.
            Owner.CanvasManager.ZoomToRect(SelectionGroup.ObjFrame.RotatedBounds.Rect);
        }

        /// <summary>
        /// 選択枠の更新を止めます。戻り値を破棄すると止めている間の更新を1度行います。
        /// </summary>
        public IDisposable StopUpdating()
        {
            // Scopes nest: each call adds one, and the held-back update runs only when every
            // returned Resumer has been disposed.
            mStopCount++;
            return new Resumer(this);
        }

        sealed class Resumer : IDisposable
        {
            SelectionManager mOwner;

            public Resumer(SelectionManager owner)
            {
                mOwner = owner;
            }

            public void Dispose()
            {
                // mOwner is cleared on the first Dispose, so disposing the same Resumer twice
                // lowers the count only once.
                if (mOwner == null)
                {
                    return;
                }
                var owner = mOwner;
                mOwner = null;
                // Only the outermost release runs the pending update. Example: two nested scopes
                // with three Update calls inside lead to exactly one Update, when the outer scope
                // is disposed.
                if (--owner.mStopCount == 0 && owner.mUpdatePending)
                {
                    owner.mUpdatePending = false;
                    owner.Update();
                }
            }
        }

        /// <summary>
        /// A change of the selected set rebuilds the frame and tells the receivers.
        /// </summary>
        void Changed()
        {
            // The frame is dropped first so that UpdateFrame creates a new one for the new target,
            // a single object or the whole group.
            RemoveFrame();
            Update();
            // The message goes out after the frame and the state are current.
            Owner?.MessageCenter?.Send(new SelectionMessage_Changed());
        }

        void RemoveFrame()
        {
            SelectionFrame?.Remove();
            // Null makes the next UpdateFrame create a frame again.
            SelectionFrame = null;
        }

        /// <summary>
        /// One object gets a frame of its own, so the frame follows its angle; several share the
        /// selection group's frame.
        /// </summary>
        void UpdateFrame()
        {
            if (Count == 0)
            {
                // An empty selection has no frame.
                RemoveFrame();
                return;
            }
            if (SelectionFrame == null)
            {
                // The target is chosen only when a frame is created, so a frame made for one
                // object stays on that object until Changed removes it. Example: going from one to
                // two selected objects runs Changed, which builds a new frame around the group.
                var target = Count == 1 ? SelectionGroup.Items[0] : SelectionGroup;
                SelectionFrame = Owner?.FreeFormFactory?.CreateSelectionFrame(target, mCanvas);
                if (SelectionFrame == null)
                {
                    // Without an owner or factory there is no frame; Update still goes on to
                    // recompute the state.
                    return;
                }
            }
            // The group frame's cache is cleared before the selection frame updates from it.
            SelectionGroup.ObjFrame.ClearCache();
            SelectionFrame.Update();
            // Lines only: true just when the multiple-selection flag is set and more than one
            // object is selected.
            SelectionFrame.Show(mLineOnlyWhenMultiple && Count > 1);
        }
    }
}
