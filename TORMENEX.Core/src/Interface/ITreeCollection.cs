using System.Collections.Generic;

namespace TORMENEX.Core.Interface
{
    /// <summary>
    /// Contract for reading and changing selection across the whole item tree, as opposed to one
    /// node's own state.
    /// </summary>
    public interface ITreeCollection
    {
        //Get the all tree-node 
        IList<ITreeViewItemContext> GetAllItemList();

        //Get the child tree node including parent
        IList<ITreeViewItemContext> GetAllItemList(ITreeViewItemContext parent);

        //Get the all selected items.
        IList<ITreeViewItemContext> GetAllSelectedItemList();

        //Select all item
        void SelectAllItem();

        //Unselect all items and set selected item as specified items.
        void ClearAndSelectItems(params ITreeViewItemContext[] items);

        /// <summary>
        /// Unlike ClearAndSelectItems, leaves nothing selected afterwards.
        /// </summary>
        void ClearSelection();
    }
}
