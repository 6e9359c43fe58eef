using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// キャンバスの背景に描画する画像を表します。
    /// </summary>
    public interface IBackgroundImage
    {
        /// <summary>
        /// 画像のバイナリデータを取得します。
        /// </summary>
        byte[] Source { get; }

        /// <summary>
        /// 画像のピクセルサイズを取得します。
        /// </summary>
        DoubleSize Size { get; }
    }
}
