/*
 * Stores a tree whose top level lives in this collection and whose lower levels live in each
 * item's Children, with each item's Parent pointing one level up (null at the top). Every add,
 * move and remove keeps Parent and the PropertyChanged subscription in step with where the item
 * sits. Changes below the top level raise no events on this collection, so those methods raise a
 * Reset here afterwards. Any collection change or item property change is forwarded as
 * TreeChanged, and StopUpdating batches work by suppressing notifications on every level.
 */
using TORMENEX.Core.Interface;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;

namespace TORMENEX.Core.Model
{
    public class TreeCollection<T> : ObservableCollectionEx<T>, ITreeCollection, IViewActionContainer where T : class, ITreeViewItemContext
    {

        public Action ViewAction { get; set; }


        /// <summary>
        /// 子アイテムのどれかでプロパティが変更されたとき、
        /// またはコレクションが変更されたときのイベント
        /// </summary>
        public event Action TreeChanged;

        // ****************************************************
        #region コンストラクタ

        public TreeCollection()
        {
            // Change events on this collection, including the Resets raised by the tree methods
            // below, reach subscribers through TreeChanged.
            CollectionChanged += TreeCollection_CollectionChanged;
        }


        #endregion

        #region Get系

        public IList<ITreeViewItemContext> GetAllSelectedItemList()
        {
            // Searches every level, not only the top.
            return GetAllItemList().Where(item => item.IsSelected).ToList();
        }

        /// <summary>
        /// Depth-first, parent before children: top item A with children B (whose child is C) and D
        /// gives A, B, C, D.
        /// </summary>
        public IList<ITreeViewItemContext> GetAllItemList()
        {
            List<ITreeViewItemContext> result = new List<ITreeViewItemContext>();
            foreach (var item in this)
            {
                result.Add(item);
                result.AddRange(GetAllItemList(item));
            }
            return result;
        }

        public IList<ITreeViewItemContext> GetAllItemList(ITreeViewItemContext parent)
        {
            // Same walk below parent, leaving parent itself out.
            List<ITreeViewItemContext> result = new List<ITreeViewItemContext>();
            foreach (var child in parent.Children)
            {
                result.Add(child);
                result.AddRange(GetAllItemList(child));
            }
            return result;
        }

        public IList<ITreeViewItemContext> GetAllGroupItemList()
        {
            // A group is any item with at least one child, at any depth.
            return GetAllItemList().Where(item => item.Children.Count > 0).ToList();
        }

        public ITreeViewItemContext GetMostDeepHierarchyItem(IEnumerable<ITreeViewItemContext> itemList)
        {
            // Keeps the earlier item on a tie because it switches only on a strictly larger
            // Hierarchy; Aggregate throws InvalidOperationException on an empty sequence.
            return itemList.Aggregate((max, elem) => max.Hierarchy < elem.Hierarchy ? elem : max);
        }

        /// <summary>
        /// Collects leaves in depth-first order; each input element is cast to T, and an item with
        /// children contributes only its leaves.
        /// </summary>
        private static void GetAllTerminalItemList(IList<ITreeViewItemContext> InputItems, IList<T> OutputItems)
        {
            foreach (T item in InputItems)
            {
                if (item.Children.Count != 0)
                {
                    GetAllTerminalItemList(item.Children, OutputItems);
                }
                else
                {
                    OutputItems.Add(item);

                }

            }

        }

        public static IList<T> GetAllTerminalItemList(IList<T> InputItems)
        {
            List<T> result = new List<T>();
            // ToList<ITreeViewItemContext> gives the list type the recursive helper takes.
            GetAllTerminalItemList(InputItems.ToList<ITreeViewItemContext>(), result);
            return result;
        }

        #endregion

        // ****************************************************
        #region 外部から行われる操作

        /// <summary>
        /// １つのアイテムをあるアイテムのSiblingとして移動する
        /// </summary>
        public void Move(T item, T dstItem, ItemInsertionPosition position)
        {
            // 循環防止
            if (IsContainInDescendant(item, dstItem))
            {
                // Placing item beside itself or beside one of its own descendants would put it
                // inside its own subtree, so the move is dropped.
                return;
            }
            // Detaching first clears the old position and subscription; AddSibling then sets
            // Parent and subscribes again, leaving the item with one subscription.
            Remove(item);
            AddSibling(item, dstItem, position);
        }

        /// <summary>
        /// itemのDescendantの中に dstItemが存在するか
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dstItem"></param>
        /// <returns></returns>
        private bool IsContainInDescendant(ITreeViewItemContext item, ITreeViewItemContext dstItem)
        {
            // Recurses through all children and counts item itself as its own descendant.
            if (item == dstItem)
            {
                return true;
            }

            return item.Children.Any(child => IsContainInDescendant(child, dstItem));
        }

        /// <summary>
        /// 単一のアイテムをツリーの最上層に挿入する
        /// </summary>
        public void AddChild(T item, ItemInsertionPoint insertionPoint = ItemInsertionPoint.End)
        {
            item.PropertyChanged += Item_PropertyChanged;

            if (insertionPoint == ItemInsertionPoint.End)
            {
                Add(item);
            }
            else
            {
                // 先頭に押し込み
                Insert(0, item);
            }
            // Top-level items have no parent; Add and Insert here raise CollectionChanged
            // themselves, so no extra Reset is needed.
            item.Parent = null;
        }
        /// <summary>
        /// 単一のアイテムを指定したアイテムの子要素に追加する
        /// </summary>
        public void AddChild(T item, T dstItem, ItemInsertionPoint insertionPoint = ItemInsertionPoint.End)
        {
            // A null target means the top level, and the insertion point is not passed on, so the
            // item always goes to the end.
            if (dstItem == null)
            {
                AddChild(item, ItemInsertionPoint.End);
                return;
            }

            // Creates the child list the first time the target gets a child.
            if (dstItem.Children == null)
            {
                dstItem.Children = new ObservableCollectionEx<ITreeViewItemContext>();
            }

            item.PropertyChanged += Item_PropertyChanged;

            if (insertionPoint == ItemInsertionPoint.End)
            {
                dstItem.Children.Add(item);
            }
            else
            {
                // 先頭に押し込み
                dstItem.Children.Insert(0, item);
            }
            item.Parent = dstItem;

            // A child list change raises nothing on this collection, so this Reset lets
            // TreeChanged and bound views see the new child.
            OnCollectionReset();
        }

        /// <summary>
        /// リストのアイテムをツリーの最上層に挿入する
        /// </summary>
        public void AddChildren(IList<T> items, ItemInsertionPoint insertionPoint = ItemInsertionPoint.End)
        {
            if (insertionPoint == ItemInsertionPoint.End)
            {
                // AddRange and InsertRange already raise a Reset on this collection.
                AddRange(items);
            }
            else
            {
                InsertRange(0, items);
            }

            foreach (var item in items)
            {
                item.PropertyChanged += Item_PropertyChanged;
                item.Parent = null;
            }

        }

        /// <summary>
        /// 指定したアイテムの子要素にアイテムのリストを挿入する
        /// </summary>
        public void AddChildren(IList<T> items, T dstItem, ItemInsertionPoint insertionPoint = ItemInsertionPoint.End)
        {
            // As in AddChild, a null target sends the items to the end of the top level.
            if (dstItem == null)
            {
                AddChildren(items, ItemInsertionPoint.End);
                return;
            }

            if (dstItem.Children == null)
            {
                dstItem.Children = new ObservableCollectionEx<ITreeViewItemContext>();
            }


            if (insertionPoint == ItemInsertionPoint.End)
            {
                dstItem.Children.AddRange(items);
            }
            else
            {

                // 先頭に押し込み
                dstItem.Children.InsertRange(0, items);
            }

            foreach (var item in items)
            {
                item.PropertyChanged += Item_PropertyChanged;
                item.Parent = dstItem;

            }

            OnCollectionReset();
        }

        /// <summary>
        /// 指定したアイテムと同じ階層に他のアイテムを挿入追加する
        /// </summary>
        public void AddSibling(T item, T dstItem, ItemInsertionPosition position = ItemInsertionPosition.Before)
        {
            // Example: dstItem at index 2 with After inserts at 3; Before inserts at 2 and pushes
            // dstItem down one place.
            var offset = position == ItemInsertionPosition.After ? 1 : 0;

            var sibling = item;
            // The new sibling takes dstItem's parent and is inserted without being removed
            // anywhere, which is why Move detaches it first.
            var parent = dstItem.Parent;
            sibling.Parent = parent;
            sibling.PropertyChanged += Item_PropertyChanged;

            if (parent == null)
            {
                // Insert on this collection raises its own change event; only the nested branch
                // needs the explicit Reset.
                Insert(IndexOf(dstItem) + offset, sibling);
            }
            else
            {
                parent.Children.Insert(parent.Children.IndexOf(dstItem) + offset, sibling);
                OnCollectionReset();
            }

        }

        /// <summary>
        /// 指定したアイテムと同じ階層に他のアイテムのリストを挿入追加する
        /// </summary>
        public void AddSiblings(IList<T> items, T dstItem, ItemInsertionPosition position = ItemInsertionPosition.Before)
        {
            var offset = position == ItemInsertionPosition.After ? 1 : 0;
            var parent = dstItem.Parent;
            // The index is taken once and the items go in as one block, keeping their list order:
            // three items After dstItem at index 1 land at 2, 3 and 4.
            var index = parent == null ? IndexOf(dstItem) : parent.Children.IndexOf(dstItem);
            index = index + offset;

            foreach (var item in items)
            {
                item.Parent = parent;
                item.PropertyChanged += Item_PropertyChanged;

            }

            // 挿入
            if (parent == null)
            {
                InsertRange(index, items);
            }
            else
            {
                parent.Children.InsertRange(index, items);
            }
            OnCollectionReset();
        }

        /// <summary>
        /// parent が taregetの親（あるいは、親の親       ）ならtrue
        /// </summary>
        public static bool IsParentDescendant(ITreeViewItemContext parent, ITreeViewItemContext target)
        {
            // Walks from target up through Parent links, starting with target itself, so a node
            // counts as its own ancestor and a null target gives false.
            for (ITreeViewItemContext ancestor = target; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor.Equals(parent))
                {
                    return true;
                }
            }
            return false;
        }




        /// <summary>
        /// アイテムのプロパティが変更されたときのイベント
        /// ツリーが変更されたことを知らせるイベントをInvokeする
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // item is null when sender is not a tree item; nameof needs no instance, so the check
            // below still works.
            var item = sender as ITreeViewItemContext;

            TreeChanged?.Invoke();

            // IsEditingが変更されたときには、レイアウトの変更は不要
            if (nameof(item.IsEditing) == e.PropertyName)
            {
                return;
            }
            // Any other property change ends text editing on all selected items; if items raise
            // PropertyChanged for IsEditing, the early return keeps these writes from starting
            // another pass.
            ExitTextEdit();
            
        }



        /// <summary>
        /// アイテムを削除
        /// </summary>
        public void Remove(T item)
        {
            if (item == null) return;

            // Unsubscribes so the detached item no longer raises TreeChanged; Parent is not
            // cleared here, and the adding methods set it again.
            item.PropertyChanged -= Item_PropertyChanged;

            // 親がなかったらトップに属している
            if (item.Parent == null)
            {
                // base.Remove raises CollectionChanged itself; a nested removal needs the explicit
                // Reset.
                base.Remove(item);
            }
            else
            {
                item.Parent.Children.Remove(item);
                OnCollectionReset();
            }

        }

        /// <summary>
        /// アイテムを削除
        /// </summary>
        public void Remove(IList<T> items)
        {
            if (items == null || items.Count == 0) return;

            // Lazy query; Count and First each enumerate the items again.
            var parents = items.Select(item => item.Parent).Distinct();

            // 親が一種類で、null（tree の最上層）でないなら
            if (parents.Count() == 1 && parents.First() != null)
            {
                // With one shared non-null parent, a single RemoveRange and one root Reset replace
                // per-item work; mixed parents or top-level items fall back to Remove item by
                // item.
                foreach (var item in items)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
                parents.First().Children.RemoveRange(items);
                OnCollectionReset();
            }
            else
            {
                // 1つずつ　削除メソッドを呼び出し削除
                foreach (var item in items)
                {
                    Remove(item);
                }
            }

        }

        #endregion

        private void TreeCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TreeChanged?.Invoke();
        }

        // 可能なアイテムを全て選択状態にする
        public virtual void SelectAllItem()
        {
            // Selects items at every depth, groups included.
            foreach (var item in GetAllItemList())
            {
                item.IsSelected = true;
            }
        }

        // 指定アイテム以外の選択状態を解除
        public virtual void ClearAndSelectItems(params ITreeViewItemContext[] items)
        {
            // An empty argument list only clears the selection.
            ClearSelection();

            foreach (var item in items)
            {
                item.IsSelected = true;
            }
        }

        // すべてのツリーアイテム（GetAllItemList()）の選択状態を解除
        public virtual void ClearSelection()
        {
            foreach (var item in GetAllSelectedItemList())
            {
                // The selected list is built before the loop, so clearing IsSelected does not
                // change what is iterated.
                item.IsSelected = false;
            }
        }

        // ====================================================================

        /// <summary>
        /// 兄弟アイテムで最も順番として最後に位置するアイテムを返す
        /// </summary>
        public ITreeViewItemContext GetSiblingItem(T item, bool isLastItem = true)
        {
            // 親の要素数を調べるためGetSiblingCollectionを使用
            var siblings = GetSiblingCollection(item);

            // 最後（あるいは先頭）の位置にある要素を返す
            if (isLastItem)
            {
                // The sibling list includes item itself, so an item without siblings is returned
                // as its own last and first sibling.
                return siblings.LastOrDefault();
            }

            return siblings.FirstOrDefault();
        }


        /// <summary>
        /// 兄弟アイテムを取得し、一覧を返す
        /// </summary>
        private IList<ITreeViewItemContext> GetSiblingCollection(T item)
        {
            // アイテムが最上層ならば、自身の要素を返す
            if (this.Contains(item))
            {
                // Top level: a copy of this collection's items; lower levels: the parent's live
                // Children list.
                return Items.Cast<ITreeViewItemContext>().ToList();
            }
            else
            {
                // 一つ上の階層の要素を返す
                return item.Parent.Children;
            }

        }

        /// <summary>
        /// itemから見て、兄弟要素で下に位置するアイテムを返す
        /// </summary>
        public ITreeViewItemContext GetNextItem(T item, bool isAfterItem = true)
        {
            var siblings = GetSiblingCollection(item);

            // 自身をItemsの中から探し、indexを取る
            var index = siblings.IndexOf(item);

            // -1 means item is not in the sibling list. Example: siblings [a, b, c]:
            // GetNextItem(c) gives null, GetNextItem(c, false) gives b.
            if (index == -1) return null;

            // 下の要素を探す
            if (isAfterItem)
            {
                if (index + 1 >= siblings.Count) return null;
                return siblings[index + 1];
            }
            else
            {
                if (index - 1 < 0) return null;
                return siblings[index - 1];
            }



        }





        // イベント通知を抑制するかどうか
        public override bool SupressNotification
        {
            get => base.SupressNotification;
            set
            {
                base.SupressNotification = value;
                // 下位を持つ要素についてもSupressNotificationを設定
                foreach (var item in GetAllGroupItemList())
                {
                    // The base setter raises this level's catch-up Reset when turned off; each
                    // group's Children is switched too, taken as found at the time of the call, so
                    // child lists created later are not covered.
                    item.Children.SupressNotification = value;
                }
            }
        }

        // イベント通知を停止する区間開始
        public IDisposable StopUpdating()
        {
            // Meant for a using block: suppression starts now and ends at Dispose. Suppression is
            // a flag, not a count, so with overlapping helpers the first Dispose already switches
            // it off.
            return new SupressNotificationHelper(this);
        }

        private class SupressNotificationHelper : IDisposable
        {
            private TreeCollection<T> collection;

            public SupressNotificationHelper(TreeCollection<T> collection)
            {
                this.collection = collection;
                this.collection.SupressNotification = true;
            }

            public void Dispose()
            {
                collection.SupressNotification = false;
            }
        }


        // テキスト編集のモードを解除
        public void ExitTextEdit()
        {
            // Only selected items leave edit mode; an unselected item being edited keeps
            // IsEditing.
            foreach (var item in GetAllSelectedItemList())
            {
                item.IsEditing = false;
            }
        }

    }
}
