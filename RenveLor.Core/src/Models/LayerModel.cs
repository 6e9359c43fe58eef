/*
 * Wraps a canvas object for the layer view and pairs it with a thumbnail built once when the model
 * is created. It also derives the label a layer shows by default from the kind of object it wraps.
 */
using TORMENEX.Core.Interface;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using System.Runtime.CompilerServices;

namespace RenveLor.Core.Models 

{
    /// <summary>
    /// レイヤー機能で使用するモデルデータクラス
    /// </summary>
    public class LayerModel
    {
        /// <summary>
        /// 保持しているScanCanvasオブジェクトのプロパティ
        /// </summary>
        public IScanCanvasObject ScanCanvasObject { get; private set; }

        /// <summary>
        /// レイヤーで下部に表示されるレイヤーのタムネイル情報
        /// </summary>
        public ThumbnailData ThumbnailData { get; private set; }

        /// <summary>
        /// レイヤーモデルを作製するときに使用していたScanCanvasオブジェクトをデータモデルに渡す。
        /// </summary>
        /// <param name="scanCanvasObject"></param>
        public LayerModel(IScanCanvasObject scanCanvasObject)
        {
            ScanCanvasObject = scanCanvasObject;

            // 初回で埋め込みます。余り呼び出す意味はないのでここで。
            ThumbnailData = new ThumbnailData(ScanCanvasObject);
        }
            
        /// <summary>
        /// The checks run in order, so a text object gets the text label even when other flags are
        /// set, and a pierce rhinestone falls through to the image or shape label.
        /// </summary>
        public string GetDefaultName()
        {
            if (ScanCanvasObject.IsFreeForm())
            {
                IFreeForm freeforom = ScanCanvasObject.AsFreeForm();
                if (freeforom.IsTextObject)
                {
                    return Resources.Strings.Resources.LAYER_TREE_DEFAULT_LABEL_TEXT;
                }
                else if (freeforom is RhinestoneFreeForm rhinestone && !freeforom.IsPierce)
                {
                    // A non-pierce rhinestone shows SS followed by its stone size, so StoneSize 10
                    // gives SS10.
                    return $"SS{rhinestone.StoneSize}";
                }
                else if (freeforom.Figure.IsImage)
                {
                    return Resources.Strings.Resources.LAYER_TREE_DEFAULT_LABEL_IMAGE;
                }
                else
                {
                    return Resources.Strings.Resources.LAYER_TREE_DEFAULT_LABEL_SHAPE;
                }
            }
            else if(ScanCanvasObject is Group)
            {
                // A Group takes the ATTACH label here and an Asset the GROUP label below.
                return Resources.Strings.Resources.LAYER_TREE_DEFAULT_LABEL_ATTACH;
            }
            else if (ScanCanvasObject is Asset)
            {
                return Resources.Strings.Resources.LAYER_TREE_DEFAULT_LABEL_GROUP;
            }
            else if(ScanCanvasObject is PathFittingGroup)
            {
                return Resources.Strings.Resources.LAYER_TREE_DEFAULT_LABEL_FIT_TO_PATH;
            }
            else
            {
                // Any other object, neither free form, Group, Asset nor PathFittingGroup, gets the
                // rhinestone group label.
                return Resources.Strings.Resources.LAYER_TREE_DEFAULT_RHINESTONE_GROUP;
            }
        }
    }
}
