/*
 * Keeps groups of canvas objects consistent as members move between layers, groups and containers.
 * When an item is added, BeforeAdd detaches it from its layer and from any old group, and if the
 * group is not yet in a layer it takes the item's place there. AfterAdd then sends messages,
 * recomputes the group's lock and visibility, and re-sorts z-order. Removal runs the mirror path,
 * which can move the item into the enclosing container or end group editing. Ungrouping moves the
 * children into the container at the group's index, then deletes the group, and a parent group
 * left with one item or none is ungrouped too. Bulk steps switch the shared MessageCenter off, so
 * every such block re-enables it in a finally.
 */
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ScanCanvas.Group
{
    /// <summary>
    /// Shared behaviour for groups: moves members between layers and groups, and keeps the group's
    /// lock, visibility and z-order in line with its children.
    /// </summary>
    public abstract class BaseGroup : MultipleObjects, IGroup
    {
        #region IGroup 成员

        /// <summary>
        /// 是否是资产类型
        /// </summary>
        public bool IsAsset
        {
            get => mIsAsset;
            set
            {
                // Every assignment posts a property-change message, even when the value does not
                // change, so the constructor's assignment posts one too.
                mIsAsset = value;
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        /// <summary>
        /// 可见性属性,当成组设定为不可见时，需要将其从选中对象中取消
        /// </summary>
        public new bool Visible
        {
            get => base.Visible;
            set
            {
                // 取消在选中的对象中保存该FreeForm
                if (!value)
                {
                    // The group is deselected before base.Visible runs, so a hidden group never
                    // stays in the selection.
                    Manager.SelectionManager.Deselect(this);
                }

                base.Visible = value;
            }
        }

        public int Index
        {
            get
            {
                // A group placed directly in a layer reports its position among the layer's items.
                // A nested group reports its position inside the owning group, and a group found
                // in neither reports -1.
                if (ParentLayer == null)
                {
                    IGroup owner = Owner.FindGroup(this);

                    if (owner == null) return -1;
                    return owner.Items.IndexOf(this);
                }
                else
                {
                    return ParentLayer.Items.IndexOf(this);
                }
            }
        }

        public int ZIndex
        {
            get
            {
                int result = 0;
                // Only free forms nested anywhere below count. When TopIsLast, the group takes the
                // smallest z-index; otherwise it takes the largest. With children at 3, 7 and 5
                // that gives 3 or 7. With no free forms the result stays int.MaxValue or
                // int.MinValue.
                if (Manager.TopIsLast)
                {
                    result = int.MaxValue;
                    GroupManager.CheckNestedObject(this, (IGroup g, IFreeForm f) =>
                    {
                        if (f != null)
                        {
                            int zindex = f.GetFigure().ZIndex;
                            if (result > zindex)
                            {
                                result = zindex;
                            }
                        }
                        // Returning true keeps the scan going, so every nested free form is
                        // visited.
                        return true;
                    });
                }
                else
                {
                    result = int.MinValue;
                    GroupManager.CheckNestedObject(this, (IGroup g, IFreeForm f) =>
                    {
                        if (f != null)
                        {
                            int zindex = f.GetFigure().ZIndex;
                            if (result < zindex)
                            {
                                result = zindex;
                            }
                        }
                        return true;
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// 组合是否不允许在更改 PS: 需要与锁定作区别
        /// </summary>
        public bool ChildLock { get; set; }

        #endregion

        bool mIsAsset;

        /// <summary>
        /// The base constructor runs first, then IsAsset is set, which posts a change message, and
        /// last the create message is sent for the finished group.
        /// </summary>
        public BaseGroup(IGroupManager owner, string name, bool isAsset, bool needMessage) :
            base(owner, name, needMessage)
        {
            IsAsset = isAsset;
            Manager.MessageCenter.Send(new SCObjectMessage_Create(this));
        }

        protected override void PostChangeMessage(ChangePropOperation op)
        {
			// The change message is posted for this group before the base class handles the same
			// operation.
			Manager.MessageCenter.Post(new SCObjectMessage_ChangeProperty(this,  op));
			base.PostChangeMessage(op);
		}

        /// <summary>
        /// Before an item joins, it leaves its layer (and this group takes its place there if not
        /// already in a layer) and leaves any previous group.
        /// </summary>
        protected override void BeforeAdd(IScanCanvasObject item)
        {
            //Layer前面不解组去向Group，改为把组合里的东西推走
            ILayer layer = Manager.LayerManager.FindLayer(item.Id);
            if (layer != null)
            {
                layer.RemoveForGroup(item);

                // The group takes the item's slot in that layer only when the group itself is not
                // in a layer yet.
                if (Manager.LayerManager.FindLayer(Id) == null)  // 如果是图层直接点加入
                {
                    layer.Add(this);
                }
            }

            // The old owning group is looked up only after the item has left its layer.
            IGroup owner = Manager.GroupManager.FindGroup(item);

            if (owner != null)
            {
                IGroup ig = item.AsGroup();

                if (ig != null)
                {
                    // ChildLock is set while the item leaves its old group, so AfterRemove does
                    // not run BeforeRemoveByContainer on it as if it were being removed for good.
                    ig.ChildLock = true;
                }

                owner.Remove(item);

                if (ig != null)
                {
                    ig.ChildLock = false;
                }
            }
        }

        protected override void AfterAdd(IScanCanvasObject item)
        {
            // The add message goes out before status and z-order change, so listeners see the item
            // arrive before the recomputed lock, visibility and order.
            SCObjectContainerUtils.SendAddMessage(Manager, this, item);

            // A visible child makes the group visible, and an unlocked child unlocks it.
            CheckGroupStatus();

            ZIndexSolver.Sort(Manager);
        }

        protected override void BeforeRemove(IScanCanvasObject item)
        {
        }

        protected override void AfterRemove(IScanCanvasObject item)
        {
			var group = item.AsGroup();
			if(group != null && !group.ChildLock && group != null)
			{
				// A child group leaving for good is told by its container here. A group moved by
				// BeforeAdd has ChildLock set and is skipped.
				group.BeforeRemoveByContainer();
			}

		    SCObjectContainerUtils.SendRemoveMessage(Manager, this, item);

            // 只有只有容器为图层才能继续保留选择对象
            bool editGroup = Manager.EditModeManager.EditMode.Group != null;
            // This looks up the container holding this group, not the item.
            IBaseSCObjectContainer par = Manager.FindContainer(this);
            if (par != null)
            {
                if (!editGroup)
                {
                    // Outside group editing, a removed item is placed into the group's container,
                    // so it stays on the canvas. This is skipped while the Removing or
                    // IsRemoveForce flag is set.
                    if (!Removing && !IsRemoveForce)
                    {
                        // 由于容器判断的理由，移动到图层里
                        par.Add(item);
                    }
                }

                // 这行是解决删除组合内元素之后剩余一个对象
                // 当组合中的对象小于等于1的时候需要结束组合编辑
                if (editGroup && Items.Count < 2 && Need1Check)
                {
                    // Editing ends only when the root group, or this group if it has no root
                    // group, is found in a layer.
                    IGroup rootGroup = Manager.GroupManager.FindRootGroup(this);
                    if (Manager.LayerManager.Find(rootGroup ?? this) != null)
                    {
                        Manager.EditModeManager.EndGroupEditor();
                    }
                }
            }

            // Deselection happens only when the ClearSelectionState flag is set.
            if (ClearSelectionState)
            {
                Manager.SelectionManager.Deselect(item);
            }

				// After a removal, the group recomputes whether it is still visible or locked from
				// the items that remain.
				CheckGroupStatus();
        }

        public override void Ungrouping()
        {
            // A locked group with several items stays intact; with one item or fewer it can still
            // be broken up.
            if (Locked && Items.Count > 1) return;

            bool topIsFirst = Manager.TopIsFirst;           
            // Index is read before any child moves, because the moves change the group's position.
            // Example: a group at 4 holding 3 children gives 7 when top is first.
            int index = Index;

            // 如果前面用了索引这里必须要改
            if (topIsFirst)
            {
                // When top is first, the insertion index is shifted by the child count, and the
                // children keep their original order rather than being reversed.
                index += Items.Items.Count;
            }

            // By default the list holds the children in reverse order. For children A, B, C it
            // holds C, B, A.
            List<IScanCanvasObject> itemsList = new List<IScanCanvasObject>();

            foreach (var item in Items.Items)
            {
                itemsList.Insert(0, item);
            }

            if (topIsFirst)
            {
                itemsList.Clear();
                itemsList.AddRange(Items.Items);
            }

            // Child angles are reset before the children leave the group.
            ResetChildrenAngle();

            try
            {
                // Messages are suppressed during the bulk move; the remove/add messages are then
                // sent one by one as each child is placed at index.
                Manager.MessageCenter.Enabled = false;
                MoveItemsToParent();
            }
            finally
            {
                Manager.MessageCenter.Enabled = true;
            }

            // The container is looked up after MoveItemsToParent, and each child is then moved to
            // the saved index inside it.
            IBaseSCObjectContainer container = Manager.FindContainer(this);

            foreach (var item in itemsList)
            {
                SCObjectContainerUtils.SendRemoveMessage(Manager, container, item);

                if (container != null)
                {
                    container.Move(index, item);
                }

                SCObjectContainerUtils.SendAddMessage(Manager, container, item);

            }
            // The group is removed once all its children have been placed.
            RemoveFromParent();
        }

        private void RemoveFromParent()
        {
            // A group with no container is left untouched.
            IBaseSCObjectContainer par = Manager.FindContainer(this);
            if (par == null) return;
            par.Remove(this);
            Manager.SelectionManager.Deselect(this);
            Owner.Remove(this);
            RemoveIfEmpty();
            SCObjectContainerUtils.SendRemoveMessage(Manager, par, this);
            (par as IGroup)?.RemoveIfEmpty();
        }

        // 只有对象操作的时候才能调用该函数
        // 经确认， 只有对象旋转后会保存修改角度信息
        // 由于已经被包含的对象自身还会保存自己的角度信息，所以这里要把子对象的角度清除
        public virtual void ResetAngle()
        {
            // Locked groups keep their angle.
            if (Locked) return;

            // 容器向下找所有组合
            RecursiveResetAngle(Parent);

            // 重置当前组合的子元素角度
            ResetChildrenAngle();
            // This group's own rotation is zeroed only after its ancestors and its children have
            // been reset.
            Rotate(0);
            SendUpdateFigure(this);
        }

        /// <summary>
        /// The recursion climbs to the outermost ancestor group first, so ancestors are reset from
        /// the outside inward.
        /// </summary>
        private void RecursiveResetAngle(IBaseSCObjectContainer container)
        {
            if (container is BaseGroup)
            {
                BaseGroup bg = container as BaseGroup;

                RecursiveResetAngle(bg.Parent);

                bg.ResetAngle();
            }
        }

        public void RemoveIfEmpty()
        {
            // 只有1个对象的时候就不需要组合
            if (Items.Count > 1) return;

            // With zero items the group is still ungrouped, and Ungrouping then removes it from
            // its container.
            Ungrouping();
        }

        public override void FastRemove()
        {
            // The children are copied to a list first. Items is cleared below, and the copy is
            // still needed for the batch remove message.
            var elements = Items.Items.ToList();

            foreach (var element in elements)
            {
                element.FastRemove();
            }

            Items.Clear();

            Owner.Remove(this);

            // A single batch message covers all removed children instead of one message per child.
            SCObjectContainerUtils.FastSendRemoveMessage(Manager, this, elements);
        }

        public override IScanCanvasObject Clone(IManager manager, bool needMessage)
        {
            // GroupType.Asset and a null last argument are always passed to GroupClone, whatever
            // IsAsset holds.
            return GroupClone(manager, needMessage, GroupType.Asset, null);
        }

        public bool HasLockedObject()
        {
            // The search is depth-first and returns on the first locked item found at any depth.
            // An empty group gives false.
            foreach (IScanCanvasObject element in Items.Items)
            {
                if (element.Locked)
                {
                    return true;
                }

                if (element.IsGroup() && element.AsGroup().HasLockedObject())
                {
                    return true;
                }
            }

            return false;
        }

        // 当子被锁定的情况下就需要把自己也锁住
        public void LockIfAllChildrenAreLocked()
        {
            // Only direct children are checked. An empty group gets locked because the loop never
            // returns, and this method never unlocks.
            foreach (IScanCanvasObject element in Items.Items)
            {
                if (!element.Locked)
                {
                    return;
                }
            }

            Locked = true;
        }

        public void HideIfAllChildrenHide()
        {
            // Only direct children are checked. An empty group is hidden through the Visible
            // setter, which also deselects it.
            foreach (IScanCanvasObject element in Items.Items)
            {
                if (element.Visible)
                {
                    return;
                }
            }

            Visible = false;
        }

        public bool Contains(IFreeForm freeForm)
        {
            // The walk goes up the chain of owning groups. Example: with F in G1 and G1 in G2,
            // G2.Contains(F) checks G1 and then finds G2, giving true.
            IGroup group = Manager.GroupManager.FindGroup(freeForm);

            while (group != null)
            {
                if (ReferenceEquals(group, this))
                {
                    return true;
                }

                // 往上找
                group = Manager.GroupManager.FindGroup(group);
            }
            return false;
        }

        public IList<IGroup> GetChildGroup()
        {
            IList<IGroup> groups = new List<IGroup>();

            // Every nested group is collected in pre-order. If this group holds A, A holds B, and
            // C comes after A, the list is A, B, C.
            GetChildGroup(this, groups);

            return groups;
        }

        private static void GetChildGroup(IGroup group, IList<IGroup> groupList)
        {
            foreach (IScanCanvasObject item in group.Items.Items)
            {
                IGroup childGroup = item.AsGroup();

                if (childGroup != null)
                {
                    groupList.Add(childGroup);
                    GetChildGroup(childGroup, groupList);
                }
            }
        }

        public void CheckGroupStatus()
        {
            // An empty group counts as visible and unlocked. Otherwise it is visible if any nested
            // item is visible, and locked only if all are locked. The scan stops early once
            // visible and unlocked are both settled.
            bool hasItems = Items.Count > 0;
            // Example: with one hidden locked child and one visible unlocked child, the scan
            // starts at false/true, reaches true/false and stops.
            bool itemVisible = !hasItems;
            bool itemLock = hasItems;
            GroupManager.CheckNestedObject(this, (IScanCanvasObject obj) =>
            {
                if (obj != null)
                {
                    itemVisible |= obj.Visible;
                    itemLock &= obj.Locked;

                    if (itemVisible && !itemLock)
                    {
                        return false;
                    }
                }
                return true;
            });

            // The setters run with messages disabled; a single change message is posted
            // afterwards.
            Manager.MessageCenter.Enabled = false;

            try
            {
                if (itemVisible)
                {
                    SetVisibleOnly(true);
                    // ShowParentGroup also receives this group, but only when the group ends up
                    // visible.
                    BaseScanCanvasObject.ShowParentGroup(Manager, this);
                }
                else
                {
                    SetVisibleOnly(false);
                }

                // Lock is applied after visibility, still with messages disabled.
                SetLockedOnly(itemLock);
            }
            finally
            {
                Manager.MessageCenter.Enabled = true;
            }

            PostChangeMessage(ChangePropOperation.Other);
        }

        public bool HasReadyMadeRhinestoneGroup()
        {
            foreach (IScanCanvasObject element in Items.Items)
            {
                // The check covers the element itself first and then any nested group, at every
                // depth.
                if (element.IsReadyMadeRhinestoneGroup())
                {
                    return true;
                }

                if (element.IsGroup() && element.AsGroup().HasReadyMadeRhinestoneGroup())
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasRhinestoneContents()
        {
            foreach (IScanCanvasObject element in Items.Items)
            {
                // This is true for either a rhinestone free form or a rhinestone group at any
                // depth, so it combines the two checks below.
                if (element is RhinestoneFreeForm)
                {
                    return true;
                }

                if (element.IsRhinestoneGroup())
                {
                    return true;
                }

                if (element.IsGroup() && element.AsGroup().HasRhinestoneContents())
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasRhinestoneGroup()
        {
            foreach (IScanCanvasObject element in Items.Items)
            {
                // A nested rhinestone group anywhere below also counts.
                if (element.IsRhinestoneGroup())
                {
                    return true;
                }

                if (element.IsGroup() && element.AsGroup().HasRhinestoneGroup())
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasRhinestoneFreeForm()
        {
            foreach (IScanCanvasObject element in Items.Items)
            {
                // Only the type RhinestoneFreeForm counts here. Rhinestone groups count only if
                // they contain one.
                if (element is RhinestoneFreeForm)
                {
                    return true;
                }

                if (element.IsGroup() && element.AsGroup().HasRhinestoneFreeForm())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
