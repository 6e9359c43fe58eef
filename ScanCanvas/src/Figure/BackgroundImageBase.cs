using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// 背景画像の基底クラスです。The platform half reads the pixel size from the image data.
    /// </summary>
    public abstract class BackgroundImageBase : IBackgroundImage
    {
        /// <summary>
        /// 画像のバイナリデータを取得します。
        /// </summary>
        public byte[] Source { get; }

        /// <summary>
        /// 画像のピクセルサイズを取得します。
        /// </summary>
        public DoubleSize Size => GetSize();

        /// <param name="imageData">画像のバイナリデータ</param>
        protected BackgroundImageBase(byte[] imageData)
        {
            Source = imageData;
        }

        /// <summary>
        /// 画像のピクセルサイズを求めます。
        /// </summary>
        protected abstract DoubleSize GetSize();
    }
}
