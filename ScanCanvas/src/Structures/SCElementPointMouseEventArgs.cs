/*
 * Carries the object and the vertex handle involved in a point mouse event. The object goes into
 * the inherited SCObject property, and ElementPoint is set only by this constructor.
 */
using ScanCanvas.Selection;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// 頂点マウスイベント情報を提供します。
    /// </summary>
    public class SCElementPointMouseEventArgs : SCSelectionFrameBaseMouseEventArgs
    {
        /// <summary>
        /// 図形の頂点を取得します。
        /// </summary>
        public IUIFreeFormElementPoint ElementPoint { get; private set; }

        /// <summary>
        /// SCElementPointMouseEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="freeForm">図形</param>
        /// <param name="elementPoint">図形の頂点</param>
        public SCElementPointMouseEventArgs(IScanCanvasObject freeForm, IUIFreeFormElementPoint elementPoint)
        {
            SCObject = freeForm;
            ElementPoint = elementPoint;
        }
    }
}
