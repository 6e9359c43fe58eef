using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 輪郭線上で点を追加する位置を示すマークの基底クラスです。
    /// </summary>
    public abstract class UIBaseFreeFormElementAddPoint
    {
        /// <summary>
        /// 枠線の太さです。
        /// </summary>
        public static readonly int BorderWidth = 2;

        /// <summary>
        /// マークの大きさです。
        /// </summary>
        public static readonly int BorderSize = 4;

        /// <summary>
        /// 枠線の色です。
        /// </summary>
        public static readonly long PathStroke = ElementPointColor.PATH_STROKE;

        /// <summary>
        /// 塗りの色です。
        /// </summary>
        public static readonly long FillStroke = ElementPointColor.FILL_STROKE;

        /// <summary>
        /// 表示状態を設定します。
        /// </summary>
        public abstract bool IsVisible { set; }

        /// <summary>
        /// 選択キャンバス上の中心位置を設定します。
        /// </summary>
        public abstract DoublePoint Center { set; }
    }
}
