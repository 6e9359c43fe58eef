/*
 * TreeView whose multi-selection lives in an ITreeCollection given as ItemsSource, with items
 * generated as MultiSelectableTreeViewItem containers. SelectItem takes a clicked container and a
 * mouse button and applies the plain, Ctrl and Shift rules. Those rules are filtered by the
 * optional ControlSelectCondition and ShiftSelectCondition callbacks, and anchorItem marks where
 * Shift ranges start. This class only asks the collection to clear, select or list items.
 * Drag-and-drop always targets the last top-level item: DragEnter shows a guide under it, DragOver
 * sets the effect, and Drop runs the target's DropAction.
 */
using TORMENEX.Core.Interface;
using TORMENEX.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORMENEX.CustomControls
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(MultiSelectableTreeViewItem))]
    public class MultiSelectableTreeView : TreeView
    {
        /// <summary>
        /// This is the data item where the next Shift range starts. It is set by plain and right
        /// clicks and by Ctrl clicks on unselected items. It is reset to the first selected item
        /// when the view model calls its ViewAction.
        /// </summary>
        private ITreeViewItemContext anchorItem;
        public static readonly DependencyProperty CtrlAIsEnableProperty = 
            DependencyProperty.Register("CtrlAIsEnable", typeof(bool), typeof(MultiSelectableTreeView), new PropertyMetadata(false, CtrlAIsEnablePropertyChanged));
        public static readonly DependencyProperty ControlSelectConditionProperty = 
            DependencyProperty.Register("ControlSelectCondition", typeof(Func<IList<ITreeViewItemContext>, ITreeViewItemContext, Boolean>), typeof(MultiSelectableTreeView), new PropertyMetadata(null));
        public static readonly DependencyProperty ShiftSelectConditionProperty = 
            DependencyProperty.Register("ShiftSelectCondition", typeof(Func<ITreeViewItemContext, ITreeViewItemContext, Boolean>), typeof(MultiSelectableTreeView), new PropertyMetadata(null));

        static MultiSelectableTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectableTreeView), new FrameworkPropertyMetadata(typeof(MultiSelectableTreeView)));
        }

        public MultiSelectableTreeView()
        {
            // The drag handlers are static and find the tree again from the event source, so they
            // keep no instance state.
            MouseLeftButtonDown += TreeView_MouseLeftButtonDown;
            DragOver += UiElement_DragOver;
            DragEnter += UiElement_DragEnter;
            DragLeave += UiElement_DragLeave;
            Drop += UiElement_Drop;
        }

        /// <summary>
        /// 左クリック時のアクション
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus(); // Windowごと非アクティブになった場合に備えて、Windowごとフォーカスを与える
            // A left button press that reaches the tree itself clears the whole selection.
            ClearSelection();
        }

        /// <summary>
        /// Attached or detached by CtrlAIsEnable. Ctrl alone plus A selects every item through the
        /// collection.
        /// </summary>
        private static void MultiSelectableTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            var self = sender as MultiSelectableTreeView;
            if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
            {
                self.TreeCollection.SelectAllItem();
            }
        }

        /// <summary>
        /// Ctrl+Aによる全選択を有効かするフラグ
        /// </summary>
        public bool CtrlAIsEnable
        {
            get { return (bool)GetValue(CtrlAIsEnableProperty); }
            set { SetValue(CtrlAIsEnableProperty, value); }
        }

        private static void CtrlAIsEnablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The tree is found with FindAncestor from d, and ArgumentException is thrown when
            // none is found.
            var self = d.FindAncestor<MultiSelectableTreeView>();
            if (self == null)
            {
                throw new ArgumentException();
            }

            if ((bool)e.NewValue)
            {
                self.KeyDown += MultiSelectableTreeView_KeyDown;
            }
            else
            {
                self.KeyDown -= MultiSelectableTreeView_KeyDown;
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Only a source implementing IViewActionContainer gets this hook. Its ViewAction
            // resets anchorItem to the first selected item, and the anchor is reset the same way
            // right now; it is null when nothing is selected.
            if (ItemsSource is IViewActionContainer vm)
            {
                vm.ViewAction = () => anchorItem = GetSelectedItem()?.FirstOrDefault();
                anchorItem = GetSelectedItem()?.FirstOrDefault();
            }
        }

        /// <summary>
        /// <see cref="MultiSelectableTreeViewItem"/>を新規生成する
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectableTreeViewItem();
        }

        /// <summary>
        /// 選択されたTreeViewItemに対して、SelectedItemを変更する
        /// </summary>
        /// <param name="treeViewItem"></param>
        /// <param name="mouseButton"></param>
        public void SelectItem(MultiSelectableTreeViewItem treeViewItem, MouseButton mouseButton)
        {
            if (treeViewItem == null)
            {
                return;
            }

            // 右クリック
            if (mouseButton == MouseButton.Right && Keyboard.Modifiers == ModifierKeys.None)
            {
                // 選択されていなければSingleSelection
                if (!treeViewItem.DataContext.IsSelected)
                {
                    // A right click without modifiers replaces the selection only if the item is
                    // not already selected, so an existing multi-selection is kept. Right clicks
                    // with modifiers change nothing.
                    SelectSingleItem(treeViewItem);
                }
                UpdateAnchor(treeViewItem);
            }

            // 左クリック
            if (mouseButton == MouseButton.Left)
            {
                // The modifier checks are exact equalities, so combinations such as Ctrl+Shift
                // match no branch and the click changes nothing.
                if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    SelectSingleItem(treeViewItem);
                    UpdateAnchor(treeViewItem);
                }

                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // もし選択しているものの中に指定したものがなかったら Anchor を更新する
                    if (!treeViewItem.DataContext.IsSelected)
                    {
                        // The anchor moves when the item is not yet selected, before the condition
                        // is checked. Deselecting with Ctrl therefore keeps the range start.
                        UpdateAnchor(treeViewItem);
                    }
                    ControlSelectItem(treeViewItem);
                }

                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    ShiftSelectItem(treeViewItem);
                }
            }
        }

        /// <summary>
        /// アンカーの更新
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void UpdateAnchor(MultiSelectableTreeViewItem treeViewItem)
        {
            anchorItem = treeViewItem.DataContext;
        }

        /// <summary>
        /// 指定したアイテムのみを選択状態にする
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void SelectSingleItem(MultiSelectableTreeViewItem treeViewItem)
        {
            // Clears everything and selects only this item's data in one collection call.
            TreeCollection.ClearAndSelectItems(new ITreeViewItemContext[] { treeViewItem.DataContext });
        }

        /// <summary>
        /// 全選択を解除する
        /// </summary>
        private void ClearSelection()
        {
            TreeCollection.ClearSelection();
        }

        /// <summary>
        /// Ctrl+クリック時の選択可否を判断するコールバック
        /// </summary>
        public Func<IList<ITreeViewItemContext>, ITreeViewItemContext, Boolean> ControlSelectCondition
        {
            get { return (Func<IList<ITreeViewItemContext>, ITreeViewItemContext, Boolean>)GetValue(ControlSelectConditionProperty); }
            set { SetValue(ControlSelectConditionProperty, value); }
        }

        /// <summary>
        /// Ctrl + クリック(複数選択)
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void ControlSelectItem(MultiSelectableTreeViewItem treeViewItem)
        {
            // A null callback allows the toggle. Otherwise the callback gets the current selection
            // and the clicked item's data. The toggle goes through the container's IsSelected.
            if (ControlSelectCondition?.Invoke(GetSelectedItem(), treeViewItem.DataContext) ?? true)
            {
                treeViewItem.IsSelected = !treeViewItem.IsSelected;
            }
        }

        /// <summary>
        /// Shift+クリック時の選択可否を判断するコールバック
        /// </summary>
        public Func<ITreeViewItemContext, ITreeViewItemContext, Boolean> ShiftSelectCondition
        {
            get { return (Func<ITreeViewItemContext, ITreeViewItemContext, Boolean>)GetValue(ShiftSelectConditionProperty); }
            set { SetValue(ShiftSelectConditionProperty, value); }
        }

        /// <summary>
        /// Shift + クリック(範囲選択)
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void ShiftSelectItem(MultiSelectableTreeViewItem treeViewItem)
        {
            var treeItemList = new List<ITreeViewItemContext>();
            // The selection is cleared before the null check, so a container without data leaves
            // nothing selected.
            ClearSelection();
            var currentItem = treeViewItem.DataContext;
            var anchorItem = this.anchorItem;
            if (currentItem == null)
            {
                return;
            }

            // 始点が指定されていない時は、無条件で指定したものを選択する。また Anchor を変更する
            if (anchorItem == null)
            {
                SelectSingleItem(treeViewItem);
                UpdateAnchor(treeViewItem);
                return;
            }

            var isCurrentItem = false;
            var isSameItem = false;
            var isDeterminated = false;
            // Walks all items in the order GetAllItemList returns and flips isDeterminated at each
            // endpoint, so everything from the first endpoint through the second is taken, both
            // ends included. Example with A B C D E, anchor B, click D: B turns it on and is
            // added, C is added, and D turns it off but is added as an endpoint; A and E stay out.
            // When the anchor and the click are the same item, that item is added and the loop
            // stops.
            foreach (var item in GetAllItem())
            {
                isCurrentItem = item == currentItem || item == anchorItem;
                isSameItem = item == currentItem && item == anchorItem;
                if (isCurrentItem)
                {
                    isDeterminated = !isDeterminated;
                }

                if (isDeterminated || isCurrentItem || isSameItem)
                {
                    // Each candidate is kept only if ShiftSelectCondition, given the anchor and
                    // the item, allows it. A null callback keeps all of them.
                    if (ShiftSelectCondition?.Invoke(anchorItem, item) ?? true)
                    {
                        treeItemList.Add(item);
                    }
                }
                if (isSameItem)
                {
                    break;
                }
            }
            // The range replaces the selection in one call. The anchor does not move, so later
            // Shift clicks extend from the same start.
            TreeCollection.ClearAndSelectItems(treeItemList.ToArray());
        }

        /// <summary>
        /// 選択したアイテムに紐づいたドキュメントを取得
        /// </summary>
        /// <returns></returns>
        public IList<ITreeViewItemContext> GetSelectedItem()
        {
            // Returns null when ItemsSource is not an ITreeCollection.
            return TreeCollection?.GetAllSelectedItemList();
        }

        /// <summary>
        /// すべてのアイテムに紐づいたドキュメントを取得
        /// </summary>
        /// <returns></returns>
        private IList<ITreeViewItemContext> GetAllItem()
        {
            return TreeCollection?.GetAllItemList();
        }

        /// <summary>
        /// 指定したアイテム配下のアイテムに紐づいたリストを取得
        /// </summary>
        /// <param name="treeItem"></param>
        /// <returns></returns>
        private IList<ITreeViewItemContext> GetAllChildren(ITreeViewItemContext treeItem)
        {
            return TreeCollection?.GetAllItemList(treeItem);
        }

        /// <summary>
        /// 内包しているリストを返す
        /// </summary>
        /// <returns></returns>
        private ITreeCollection TreeCollection
        {
            // Every selection call depends on this cast, and the result is null for any other
            // ItemsSource type.
            get => ItemsSource as ITreeCollection;
        }

        /// <summary>
        /// ドラッグがビューから外れた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UiElement_DragLeave(object sender, DragEventArgs e)
        {
            // The guide is cleared only when the drag allows Move, carries a
            // MultiSelectableTreeViewItem, and the tree has a last-item container.
            if (e.AllowedEffects.HasFlag(DragDropEffects.Move) &&
                e.Data.GetDataPresent(typeof(MultiSelectableTreeViewItem)) &&
                GetDstItem(e) != null)
            {
                InsertionGuide.Clear();
            }
        }

        /// <summary>
        /// ドラッグがビューに入った時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UiElement_DragEnter(object sender, DragEventArgs e)
        {
            if (e.AllowedEffects.HasFlag(DragDropEffects.Move) &&
                e.Data.GetDataPresent(typeof(MultiSelectableTreeViewItem)))
            {
                var dstItem = GetDstItem(e);
                if (dstItem != null)
                {
                    var dstContext = dstItem.DataContext;
                    ((IInsertableItemContext)dstContext).InsertionPosition = InsertionPosition.Bottom;
                    // The target is always marked Bottom, so the guide is a bar along the last
                    // item's bottom edge. The guide is shown only when the target's
                    // ShouldShowInsertionGuide accepts the dragged item's data.
                    if (((IInsertableItemContext)dstContext).ShouldShowInsertionGuide((IInsertableItemContext)GetOrgItem(e).DataContext))
                    {
                        InsertionGuide.Show(dstItem.FindAncestor<MultiSelectableTreeView>(), dstItem, (IInsertableItemContext)dstContext);
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ元のアイテムを取得
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private static MultiSelectableTreeViewItem GetOrgItem(DragEventArgs e)
        {
            return TreeHelper.GetData<MultiSelectableTreeViewItem>(e.Data);
        }

        /// <summary>
        /// ドロップ先のアイテム(最後のアイテム)を取得
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private static MultiSelectableTreeViewItem GetDstItem(DragEventArgs e)
        {
            // Wherever the pointer is, the destination is the last top-level item's container. It
            // is null for an empty tree or when ItemContainerGenerator has no container for that
            // item.
            var treeView = (e.OriginalSource as DependencyObject).FindAncestor<MultiSelectableTreeView>();
            if (treeView.Items.Count == 0)
            {
                return null;
            }
            var lastItem = treeView.Items.GetItemAt(treeView.Items.Count - 1);
            return treeView.ItemContainerGenerator.ContainerFromItem(lastItem) as MultiSelectableTreeViewItem;
        }

        /// <summary>
        /// ドラッグ中の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UiElement_DragOver(object sender, DragEventArgs e)
        {
            if (e.AllowedEffects.HasFlag(DragDropEffects.Move) &&
                e.Data.GetDataPresent(typeof(MultiSelectableTreeViewItem)))
            {
                var orgItem = GetOrgItem(e);
                var dstItem = GetDstItem(e);
                // Move is offered only when there is a destination and its CanDrop accepts the
                // dragged data. Every other case sets None, and the event is always marked
                // handled.
                if (dstItem != null && ((IInsertableItemContext)dstItem.DataContext).CanDrop((IInsertableItemContext)orgItem.DataContext))
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// ドロップ時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UiElement_Drop(object sender, DragEventArgs e)
        {
            var orgItem = GetOrgItem(e);
            if (orgItem == null)
            {
                return;
            }

            var dstContext = GetDstItem(e)?.DataContext;
            if (dstContext != null && ((IInsertableItemContext)dstContext).CanDrop((IInsertableItemContext)orgItem.DataContext))
            {
                // The destination's DropAction gets the dragged data and the destination data. The
                // guide is cleared after any drop that carries an item, whether or not CanDrop
                // allowed it.
                dstContext.DropAction.Invoke(orgItem.DataContext, dstContext);
            }
            InsertionGuide.Clear();
        }
    }
}
