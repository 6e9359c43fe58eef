/*
 * Supplies the pixel size of a background image from its encoded bytes. It reads the width and
 * height properties through ImageIO on the first call and caches the result. When either property
 * is missing, it caches a default DoubleSize instead, and the read is not retried.
 */
using Foundation;
using ImageIO;
using ScanCanvas.ImageTrace;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    public class BackgroundImage : BackgroundImageBase
    {
        private DoubleSize? size = null;

        public BackgroundImage(byte[] imageData) : base(imageData)
        {
        }

        protected override DoubleSize GetSize()
        {
            if (!size.HasValue)
            {
                var src = CGImageSource.FromData(NSData.FromArray(Source));
                NSDictionary options = new NSDictionary();
                NSDictionary properties = src.CopyProperties(options, 0);
                NSNumber width = properties.ObjectForKey(CGImageProperties.PixelWidth) as NSNumber;
                NSNumber height = properties.ObjectForKey(CGImageProperties.PixelHeight) as NSNumber;
                if (width == null || height == null)
                {
                    size = new DoubleSize();
                }
                else
                {
                    size = new DoubleSize(width.DoubleValue, height.DoubleValue);
                }
            }
            return size.Value;
        }
    }
}
