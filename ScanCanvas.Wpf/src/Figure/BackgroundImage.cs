using System.IO;
using System.Windows.Media.Imaging;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// The pixel size is read from the image header without decoding the pixels, and cached after
    /// the first call.
    /// </summary>
    public class BackgroundImage : BackgroundImageBase
    {
        private DoubleSize? size;

        public BackgroundImage(byte[] imageData) : base(imageData)
        {
        }

        /// <summary>
        /// Data that no decoder reads gives an empty size, which is cached too.
        /// </summary>
        protected override DoubleSize GetSize()
        {
            if (!size.HasValue)
            {
                try
                {
                    var frame = BitmapFrame.Create(new MemoryStream(Source), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    size = new DoubleSize(frame.PixelWidth, frame.PixelHeight);
                }
                catch (System.Exception e) when (e is System.NotSupportedException || e is FileFormatException || e is System.ArgumentException)
                {
                    size = new DoubleSize();
                }
            }
            return size.Value;
        }
    }
}
