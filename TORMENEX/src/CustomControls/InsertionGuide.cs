/*
 * Keeps at most one InsertionAdorner on screen, using static fields. Show first clears the
 * previous adorner, then adds a new one to the layer found from layerElement.
 */
using TORMENEX.Core.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TORMENEX.CustomControls
{
    public static class InsertionGuide
    {
        private static Adorner adorner;
        private static AdornerLayer layer;

        /// <summary>
        /// 挿入位置を表示させるためのUI.
        /// </summary>
        /// <param name="layerElement">レイヤーを取得できるエレメント</param>
        /// <param name="adornedElement">下線を表示させるエレメント</param>
        /// <param name="itemContext">ドロップが可能か否か</param>
        public static void Show(Visual layerElement, UIElement adornedElement, IInsertableItemContext itemContext)
        {
            Clear();
            // A None position only removes the current guide and adds nothing.
            if(itemContext.InsertionPosition == InsertionPosition.None)
            {
                return;
            }
            // レイヤーを作成
            layer = AdornerLayer.GetAdornerLayer(layerElement);
            // 描画する線を作成
            adorner = new InsertionAdorner(adornedElement, itemContext);
            // レイヤーに描画する線を追加
            layer.Add(adorner);
        }

        /// <summary>
        /// アドーナをすべて削除する
        /// </summary>
        public static void Clear()
        {
            // Acts only when both fields are set, and resets both so that a second call does
            // nothing.
            if(layer != null && adorner !=null)
            {
                layer.Remove(adorner);
                layer = null;
                adorner = null;
            }
        }
    }
}
