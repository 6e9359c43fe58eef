/*
 * Keeps a registry of every group created on the canvas and provides the operations that build,
 * dissolve and search group trees. Create is the single factory, so every group made by Grouping
 * or FastGrouping is registered and announced with a create message. Grouping and FastGrouping
 * first save an undo point, then move the chosen objects into a new group. ZIndexSolver is batched
 * between BeginUpdate and EndUpdate while the group's stacking position is settled, and one Sort
 * runs over the Owner at the end. The static CheckNestedObject overloads are depth-first walkers
 * that Layer and the grouping code use to reach figures at any nesting depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Collections;
using ScanCanvas.Messages;
using ScanCanvas.Misc;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;

namespace ScanCanvas.Group
{
    /// <summary>
    /// グループゾーンのエレメント管理クラス
    /// </summary>
    public partial class GroupManager : ManagerBase, IGroupManager
    {
        /// <summary>
        /// Registry of groups made through Create. Membership here is separate from where a group
        /// sits in a layer, so Remove and Clear only drop entries from this list.
        /// </summary>
        private Collections<IGroup> mItems;
        public ICollection2<IGroup> Items
        {
            get { return mItems; }
        }

        /// <summary>
        /// Selection helper group. InitSelectionGroup creates it once, and it is never added to the
        /// registry.
        /// </summary>
        private ISelectionGroup tempGroup;

        public ISelectionGroup TempGroup
        {
            get { return tempGroup; }
        }

        /// <summary>
        /// 編集モードがGroupの場合の編集開始イベント
        /// </summary>
        public event GroupStartEditEventHandler OnStartEdit;

        /// <summary>
        /// 編集モードがGroupの場合の編集終了イベント
        /// </summary>
        public event GroupEndEditEventHandler OnEndEdit;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GroupManager()
        {
            mItems = new Collections<IGroup>(ItemOrder);
        } //public GroupManager()

        /// <summary>
        /// グループを作る
        /// </summary>
        /// <param name="name">グループ名</param>
        /// <param name="isAsset">アセットかどうか</param>
        /// <returns>グループ</returns>
        public IGroup Create(string name, bool isAsset, bool needMessage, GroupType groupType = GroupType.Asset, RhinestoneArrrangementParam arrangeParam = null)
        {
            // The group type is tested before isAsset, so isAsset only chooses between Asset and
            // Group when groupType is none of the four special types. With the default
            // GroupType.Asset, Create("x", false, ...) yields a plain Group. arrangeParam is
            // applied only to order-made rhinestone groups and is ignored otherwise.
            IGroup result;

            if (groupType == GroupType.RhinestoneGroup_ReadyMade)
            {
                result = new ReadyMadeRhinestoneGroup(this, name, needMessage);
            }
            else if (groupType == GroupType.RhinestoneGroup_OrderMade)
            {
                result = new OrderMadeRhinestoneGroup(this, name, needMessage);
                if (arrangeParam != null)
                {
                    ((result as RhinestoneGroup).ArrrangementParam) = arrangeParam;
                }
            }
            else if (groupType == GroupType.PathFitting)
            {
                result = new PathFittingGroup(this, name, needMessage);
            }
            else if (groupType == GroupType.ImageCrop)
            {
                result = new ImageCropGroup(this, name, needMessage);
            }
            else if (isAsset)
            {
                result = new Asset(this, name, needMessage);
            }
            else
            {
                result = new Group(this, name, needMessage);
            }
            // Every new group is registered and a GroupMessage_Create is sent whatever needMessage
            // says; needMessage only goes to the group's constructor.
            mItems.Add(result);
            Owner.MessageCenter.Send(new GroupMessage_Create(result));
            return result;
        } //public IGroup Create(string name, bool isAsset, bool needMessage, GroupType groupType, RhinestoneArrrangementParam arrangeParam)

        public IGroup Create(string name, bool isAsset, bool needMessage, IScanCanvasObject obj)
        {
            // Uses the default group type, so the result is an Asset or a plain Group depending on
            // isAsset. A null obj leaves the group empty.
            var group = Create(name, isAsset, needMessage);
            if (obj != null)
            {
                group.Add(obj);
            }
            return group;
        }

        /// <summary>
        /// グループから指定した図形を削除する
        /// </summary>
        /// <param name="obj"></param>
        public void RemoveFromGroupTree(IScanCanvasObject obj)
        {
            if (obj == null)
            {
                return;
            }
            // FindGroup only looks at direct membership, so the object is detached from its
            // immediate parent group and stays inside any outer group.
            IGroup group = FindGroup(obj);
            if (group != null)
            {
                group.Remove(obj);
            }
        } ////public void RemoveFromGroupTree(IScanCanvasObject obj)

        public IGroup FindGroup(IScanCanvasObject obj)
        {
            // Linear scan of the registry. The first group whose own Items contain the object
            // wins; nested contents are not searched.
            foreach (IGroup group in mItems)
            {
                if (group.Items.IndexOf(obj) > -1)
                {
                    return group;
                }
            }
            return null;
        }

        public IMultipleObjects FindMultipleObjects(IScanCanvasObject obj)
        {
            // TempGroup must already exist (see InitSelectionGroup). The selection group takes
            // priority over a registered group that also holds the object.
            if (TempGroup.Items.IndexOf(obj) > -1)
            {
                return TempGroup;
            }
            return FindGroup(obj);
        }

        public IGroup FindRootGroup(IScanCanvasObject obj)
        {
            // Climbs by asking which group directly contains the current group. For a figure in
            // G1, which sits inside G2, the loop goes from G1 to G2 and stops when G2 has no
            // parent group.
            var g = FindGroup(obj);
            IGroup t;
            while ((t = FindGroup(g)) != null)
            {
                g = t;
            }
            return g;
        }

        /// <summary>
        /// Returns the first registered group with the given Id, or null.
        /// </summary>
        public IGroup Find(int id)
        {
            foreach (IGroup g in mItems)
            {
                if (g.Id == id)
                {
                    return g;
                }
            }
            return null;
        }

        public void StartEdit(IGroup group)
        {
            // Only raises the events; the manager keeps no edit state of its own.
            var ev = new GroupStartEditEventArgs();
            ev.Group = group;
            if (OnStartEdit != null)
            {
                OnStartEdit(this, ev);
            }
        }

        public void EndEdit()
        {
            if (OnEndEdit != null)
            {
                OnEndEdit(this, new EventArgs());
            }
        }

        /// <summary>
        /// Sort key for Grouping: a group's ZIndex, else the figure's ZIndex when the group value
        /// is absent or negative, else -1. The comparator subtracts keys, so lower keys come first:
        /// keys 5 and 3 put the 3 first.
        /// </summary>
        private int GroupingSortSub(IScanCanvasObject obj)
        {
            var grp = obj.AsGroup();
            var frm = obj.GetFigure();
            var r = -1;
            if (grp != null)
            {
                r = grp.ZIndex;
            }
            if (frm != null && r < 0)
            {
                r = frm.ZIndex;
            }
            return r;

        }

        public IGroup Grouping(string name, bool isAsset, List<IScanCanvasObject> target, GroupType groupType = GroupType.Asset)
        {
            // An empty target produces no group and no undo point.
            if (target.Count < 1)
            {
                return null;
            }

            // isRootGroup stays true only when the first target sits in a group and no other
            // target sits in a different group. Targets held directly by a layer do not clear it.
            var isRootGroup = false;
            var commonParent = Owner.FindContainer(target[0]);
            if (commonParent is IGroup)
            {
                isRootGroup = true;
                foreach (var o in target)
                {
                    var gr = Owner.FindContainer(o);
                    if (gr != commonParent && gr is IGroup)
                    {
                        isRootGroup = false;
                        break;
                    }
                }
            }
            // Grouping every child of one group would only wrap that group again, so this returns
            // null before any undo point is pushed. Example: a group with 3 items and 3 targets,
            // all inside it.
            if (isRootGroup && commonParent.Items.Count == target.Count)
            {
                return null;
            }

            // The undo point is taken before Create, so the new group and every move below form
            // one step.
            Owner.HistoryManager.PushDo();

            IGroup newGroup = Create(name, isAsset, true, groupType);

            IGroup editGroup = Owner.EditModeManager.EditMode.Group;
            // In group edit mode the new group is nested in the group being edited; otherwise it
            // has no container until the moves below.
            editGroup?.Add(newGroup);

            // Z順で並び変えておく
            target.Sort((l, r) => GroupingSortSub(l) - GroupingSortSub(r));

            // レイヤー上にあるZIndexがもっとも大きい図形を探す
            var orderToTarget = int.MinValue;
            // Finds the highest figure ZIndex among the targets. For targets whose GetFigure is
            // null, the nested freeforms are searched instead. Example: a figure at 3 plus a group
            // holding figures at 7 and 9 gives 9.
            foreach (IScanCanvasObject o in target)
            {
                var frm = o.GetFigure();
                if (frm == null)
                {
                    CheckNestedObject(o.AsGroup(), (left, right) =>
                    {
                        IFigure f0 = (right as IFreeForm)?.GetFigure();
                        if (f0 != null && orderToTarget < f0.ZIndex)
                        {
                            orderToTarget = f0.ZIndex;
                        }
                        return true;
                    });
                    continue;
                }
                if (orderToTarget < frm.ZIndex)
                {
                    orderToTarget = frm.ZIndex;
                }
            }
            // グループをもっとも大きい図形の上に挿入する
            // 挿入位置の1つ上にある図形が目標の直下にある図形
            IFreeForm targetForm = null;
            // The anchor is the object whose figure sits one ZIndex above the topmost target; with
            // a maximum of 9 it is the figure at 10. If no such figure exists, targetForm stays
            // null and no position move is made.
            var tagetIndex = orderToTarget + 1;
            Owner.GetAllObjects(obj =>
            {
                var f0 = obj?.GetFigure();
                if (f0 != null && f0.ZIndex == tagetIndex)
                {
                    targetForm = obj.AsFreeForm();
                }
            });
            ZIndexSolver.BeginUpdate();
            try
            {
                // Targets are added in the sorted order, lowest key first.
                foreach (IScanCanvasObject o in target)
                {
                    newGroup.Add(o);
                }
                // もっとも大きい図形のindex位置へグループ挿入
                if (targetForm != null)
                {
                    IBaseSCObjectContainer layerOrGrp = null;
                    var layerOrGrp2 = (targetForm as IScanCanvasObject);
                    var parent = Owner.FindContainer(layerOrGrp2);
                    // When the anchor lies directly in a layer, that layer is the container and
                    // the anchor itself is the reference item.
                    if (parent is ILayer)
                    {
                        layerOrGrp = parent;
                    }
                    else
                    {
                        // Otherwise the code climbs from the anchor through its parent groups
                        // until it reaches a container that holds the new group. layerOrGrp2 then
                        // ends on the ancestor that shares that container. The climb stops with
                        // layerOrGrp still null once a parent is not a group.
                        while (layerOrGrp2 != null)
                        {
                            parent = Owner.FindContainer(layerOrGrp2);
                            if (parent.Items.IndexOf(newGroup) > -1)
                            {
                                layerOrGrp = parent;
                                break;
                            }
                            layerOrGrp2 = parent as IGroup;
                        }
                    }
                    if (layerOrGrp != null)
                    {
                        // The new group is moved to the reference item's index in that container.
                        var index = layerOrGrp.Items.IndexOf(layerOrGrp2);
                        if (editGroup == null)
                        {
                            ILayer lc = layerOrGrp as ILayer;
                            if (lc != null)
                            {
                                lc.Items.Move(index, newGroup);
                            }
                            else
                            {
                                // In this branch the anchor's position in the group is used as
                                // the list index.
                                layerOrGrp.Items.Move(index, newGroup);
                            }
                        }
                        else
                        {
                            // In edit mode the position is applied to the edited group. It is the
                            // reference item's index when the edited group is the container, 0
                            // when TopIsFirst, and otherwise the highest target ZIndex found
                            // earlier.
                            if (layerOrGrp == editGroup)
                            {
                                orderToTarget = index;
                            }
                            else
                            {
                                if (Owner.TopIsFirst)
                                {
                                    orderToTarget = 0;
                                }
                            }
                            ((IBaseSCObjectContainer)editGroup).Move(orderToTarget, newGroup);
                        }
                    }
                }
            }
            finally
            {
                // EndUpdate runs in finally, so the solver's batch is closed even if a move
                // throws. The single Sort afterwards then recomputes Z order for the whole Owner.
                ZIndexSolver.EndUpdate();
            }
            ZIndexSolver.Sort(Owner);
            newGroup.CheckGroupStatus();
            return newGroup;
        }

        public List<IScanCanvasObject> Ungrouping(IGroup group)
        {
            Owner.HistoryManager.PushDo();

            // The children are copied before group.Ungrouping, so the returned list still names
            // them once the group is dissolved.
            List<IScanCanvasObject> r = group.Items.Items.ToList();
            ZIndexSolver.BeginUpdate();
            try
            {
                group.Ungrouping();
            }
            finally
            {
                ZIndexSolver.EndUpdate();
            }
            ZIndexSolver.Sort(Owner);

            return r;
        }

        /// <summary>
        /// Groups without the whole-group check or the anchor search. The new group goes into the
        /// edited group or the selected layer, and the targets are moved straight into it.
        /// </summary>
        public IGroup FastGrouping(string name, bool isAsset, List<IScanCanvasObject> target, GroupType groupType = GroupType.Asset)
        {
            if (target.Count < 1)
            {
                return null;
            }
            Owner.HistoryManager.PushDo();
            IGroup newGroup = Create(name, isAsset, true, groupType);
            ZIndexSolver.BeginUpdate();
            try
            {
                // グループの設定は後回しにしてここでやる
                IGroup currentGrp = Owner.EditModeManager.EditMode.Group;
                if (currentGrp == null)
                {
                    Owner.LayerManager.Selected.Add(newGroup);
                }
                else
                {
                    currentGrp.Add(newGroup);
                }
                SCObjectContainerUtils.SendAddMessage(Owner, (IBaseSCObjectContainer)Owner.LayerManager.Selected, newGroup);

                // Each target is moved to position 0 of the new group in turn. Its ParentLayer is
                // cleared because it now belongs to the group instead of a layer.
                foreach (IScanCanvasObject o in target)
                {
                    // グループに追加する
                    newGroup.Items.Move(0, o);
                    // 親レイヤーを解除する
                    o.ParentLayer = null;
                }
            }
            finally
            {
                ZIndexSolver.EndUpdate();
            }
            ZIndexSolver.Sort(Owner);
            return newGroup;
        }

        public static void DeleteCircularReference(ISCObjectContainer obj)
        {
            if (obj == null)
            {
                return;
            }
            // Removes the container from its own Items. Every item is checked, and i--
            // re-reads the slot that has shifted down.
            for (int i = 0; i < obj.Items.Count; i++)
            {
                var o = obj.Items[i];
                if (o == obj)
                {
                    obj.Items.Items.Remove(o);
                    i--;
                }
            }
        }

        /// <summary>
        /// Pre-order walk: the callback gets each entry as its (AsGroup, AsFreeForm) pair before
        /// that group's children are visited. A false return from the callback or from any nested
        /// call stops the whole walk and is passed back. A null container returns false. The loop
        /// runs over a copy of Items, so the callback may change the container.
        /// </summary>
        public static bool CheckNestedObject(ISCObjectContainer obj, CheckGroupOrFormCallback func)
        {
            // ネストしたレイヤーの中からコールバックを呼ぶ関数
            var result = obj != null;
            if (result)
            {
                foreach (var o in obj.Items.Items.ToList())
                {
                    var grp = o.AsGroup();
                    var frm = (o as IScanCanvasObject).AsFreeForm();
                    result = func(grp, frm);
                    if (!result)
                    {
                        break;
                    }
                    if (grp != null)
                    {
                        result = CheckNestedObject(grp, func);
                        if (!result)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Post-order walk: each group's children are visited before the group itself. A null
        /// container returns at once, which is also how non-group entries end the recursion.
        /// </summary>
        public static void CheckNestedObject(ISCObjectContainer obj, CheckObjectCallback func)
        {
            if (obj == null)
            {
                return;
            }
            foreach (IScanCanvasObject o in obj.Items.Items)
            {
                var grp = o.AsGroup();
                CheckNestedObject(grp, func);
                func(o);
            }
        }

        /// <summary>
        /// Visits entries in the same pre-order as the bool overload but over a plain collection.
        /// The callback's return value is ignored, so every entry is visited.
        /// </summary>
        public static void CheckNestedObject(ICollection<IScanCanvasObject> obj, CheckGroupOrFormCallback func)
        {
            if (obj == null)
            {
                return;
            }
            foreach (IScanCanvasObject o in obj)
            {
                var grp = o.AsGroup();
                func(grp, o.AsFreeForm());
                CheckNestedObject(grp, func);
            }
        }

        /// <summary>
        /// Post-order walk over a plain collection; nested groups are reached through the container
        /// overload.
        /// </summary>
        public static void CheckNestedObject(ICollection<IScanCanvasObject> obj, CheckObjectCallback func)
        {
            if (obj == null)
            {
                return;
            }
            foreach (IScanCanvasObject o in obj)
            {
                var grp = o.AsGroup();
                CheckNestedObject(grp, func);
                func(o);
            }
        }

        /// <summary>
        /// A non-container is returned as itself. Inside a container, figures and assets are kept
        /// whole while plain groups are opened recursively.
        /// </summary>
        private static void ListUpFigureAndAssetSub(IList<IScanCanvasObject> result, IScanCanvasObject src)
        {
            var mltObj = src as IMultipleObjects;
            if (mltObj == null)
            {
                result.Add(src);
                return;
            }
            foreach (var o in mltObj.Items.Items)
            {
                var grp = o.AsGroup();
                if (grp == null)
                {
                    result.Add(o);
                }
                else if (grp.IsAsset)
                {
                    result.Add(o);
                }
                else
                {
                    ListUpFigureAndAssetSub(result, o);
                }
            }
        }

        /// <summary>
        /// Example: src = group [figure A, asset B, group C [figure D]] gives [A, B, D]. Only
        /// nested assets stay closed; an asset passed as src is itself opened one level.
        /// </summary>
        public static IList<IScanCanvasObject> ListUpFigureAndAsset(IScanCanvasObject src)
        {
            var r = new List<IScanCanvasObject>();
            ListUpFigureAndAssetSub(r, src);
            return r;
        }

        /// <summary>
        /// グループを削除する
        /// </summary>
        /// <param name="group">リストから削除するグループ</param>
        public void Remove(IGroup group)
        {
            Remove(new List<IGroup> { group });
        } //public void Remove(IGroup group)

        /// <summary>
        /// 複数のグループを削除する
        /// </summary>
        /// <param name="group">リストから削除する複数のグループ</param>
    
        public void Remove(IList<IGroup> group)
        {
            // Only unregisters the groups; groups not in the registry are skipped. Their contents
            // and layer positions are not touched here.
            foreach (var o in group)
            {
                if (Items.Items.IndexOf(o) > -1)
                {
                    Items.Items.Remove(o);
                }
            }
        }

        /// <summary>
        /// アイテムをクリアする(あんまり意味ないかも)
        /// </summary>
        public void Clear()
        {
            // Touches nothing but the registry.
            Items.Clear();
        } //public void Clear()

        /// <summary>
        /// selectionManager用のtempGroupを生成する
        /// </summary>
        public void InitSelectionGroup()
        {
            // Repeated calls keep the existing selection group.
            if (tempGroup == null)
            {
                tempGroup = new SelectionGroup(this, "__T_E_M_P_G_R_O_U_P__");
            }
        }
    }
}
