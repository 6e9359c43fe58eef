/*
 * Maps any object to the item directly under a layer that holds it, so normal selection works on
 * whole top-level objects, and selects every visible, unlocked item of the selected layer.
 */
using System.Linq;

namespace ScanCanvas.EditMode
{
    /// <summary>
    /// レイヤー直下のオブジェクトを単位に選択する通常の編集モードです。
    /// </summary>
    public class NormalEditMode : IEditMode
    {
        /// <summary>
        /// 編集中のグループを取得します。通常の編集モードではnullです。
        /// </summary>
        public IGroup Group => null;

        /// <summary>
        /// 指定のオブジェクトを含む、レイヤー直下のオブジェクトを取得します。
        /// </summary>
        public IScanCanvasObject GetSelectionObject(IManager manager, IScanCanvasObject obj)
        {
            var current = obj;
            while (current != null)
            {
                // The first container that is a layer marks current as the top-level item, so an
                // object nested two groups deep gives its outermost group.
                var container = manager.FindContainer(current);
                if (container == null)
                {
                    return null;
                }
                if (container is ILayer)
                {
                    return current;
                }
                current = container as IScanCanvasObject;
            }
            return null;
        }

        /// <summary>
        /// 選択中のレイヤーの、表示中でロックされていないオブジェクトをすべて選択します。
        /// </summary>
        public void SelectAll(IManager manager)
        {
            var layer = manager.LayerManager.Selected;
            // A missing, locked or hidden layer selects nothing and leaves the selection as it
            // was.
            if (layer == null || layer.Locked || !layer.Visible)
            {
                return;
            }
            manager.SelectionManager.Select(layer.Items.Items.Where(o => o.Visible && !o.Locked).ToArray());
        }
    }
}
