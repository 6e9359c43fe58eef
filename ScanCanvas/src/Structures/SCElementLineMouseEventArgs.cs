/*
 * Carries the object under the mouse for a line element event, stored in the inherited SCObject
 * property.
 */
namespace ScanCanvas.Structures
{
    /// <summary>
    /// 線マウスイベント情報を提供します。
    /// </summary>
    public class SCElementLineMouseEventArgs : SCSelectionFrameBaseMouseEventArgs
    {
        /// <summary>
        /// SCElementLineMouseEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="freeForm">図形</param>
        public SCElementLineMouseEventArgs(IScanCanvasObject freeForm)
        {
            SCObject = freeForm;
        }
    }
}
