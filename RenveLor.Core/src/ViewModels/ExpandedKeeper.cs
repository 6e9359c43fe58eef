/*
 * Keeps the layer tree's expanded state across a change. The constructor pauses tree updates and
 * records the group items. Dispose then copies each recorded item's IsExpanded onto the live item
 * with the same ScanCanvasObject Id, and only after that releases the pause. Because restoring
 * happens only in Dispose, the object is meant to wrap the change in a using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORMENEX.Core.Interface;
using TORMENEX.Core.Model;
using RenveLor.Core.DisplayObjects;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// レイヤーツリーの折りたたみ状態を保存します
    /// </summary>
    class ExpandedKeeper : IDisposable
    {
        TreeCollection<LayerDisplayObject> treeCollection;
        List<ITreeViewItemContext> selectedItems;
        IDisposable treeUpdating;

        public ExpandedKeeper(TreeCollection<LayerDisplayObject> tree, bool keepAll = false)
        {
            // ツリー更新による不具合防止のため、更新を止める
            // 併せて、メモリ内ツリーから完全に切り離すのを防止する
            treeUpdating = tree.StopUpdating();
            treeCollection = tree;

            // With keepAll every item is scanned, otherwise only the selected ones. Non-group
            // items are dropped, and ToList fixes the list as it stands at construction.
            selectedItems = 
                (keepAll ? treeCollection.GetAllItemList() : treeCollection.GetAllSelectedItemList())
                .Where(IsGroup).ToList();
        }

        /// <summary>
        /// Walks the recorded items and their children depth first. Each lookup rescans the whole
        /// item list, so the cost grows with the number of recorded items times the tree size.
        /// </summary>
        private void RestoreExpanded(IList<ITreeViewItemContext> selected)
        {
            foreach (var item in selected)
            {
                var layer = (LayerDisplayObject)item;
                // ツリー更新が止まっているため、アイテムはIDで探し出す
                var target = treeCollection.GetAllItemList().OfType<LayerDisplayObject>().FirstOrDefault(item => item.ScanCanvasObject.Id == layer.ScanCanvasObject.Id);
                // A recorded item whose Id is no longer in the tree is skipped, but its children
                // are still visited below.
                if (target != null)
                {
                    target.IsExpanded = layer.IsExpanded;
                }

                // 再帰的に、すべての子コレクションの展開状況を復元する
                if (IsGroup(layer))
                {
                    RestoreExpanded(layer.Children);
                }
            }
        }

        private bool IsGroup(ITreeViewItemContext item)
        {
            var layer = item as LayerDisplayObject;
            // Anything that is not a LayerDisplayObject, or is an Object-type layer, counts as a
            // leaf. Every other layer type counts as a group.
            if (layer == null || layer.LayerType == LayerTypes.Object)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            // ツリー更新を戻す
            // これによりBindableGroupも即座に更新される
            RestoreExpanded(selectedItems);
            treeUpdating.Dispose();
        }
    }
}
