/*
 * Immutable width and height of the thumbnail block, which FileHeaderSection.GetThumbnailBlockSize
 * picks by mat type and passes into the file header's ToXml.
 */
using ScanCanvas.Canvas;
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public class ThumbnailBlockSize
    {
        public int Width { get; }
        public int Height { get; }

        public ThumbnailBlockSize(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }
    }
}
