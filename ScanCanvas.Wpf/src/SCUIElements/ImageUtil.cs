using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ScanCanvas.SCUIElements
{
    /// <summary>
    /// WPFの画像の変換です。
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// BitmapSource -> PNG -> Base64
        /// </summary>
        public static string BitmapSourceToBase64(BitmapSource bitmap)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// 要素を画像にします。The element is laid out at its natural size, which reaches from the
        /// origin to its far edges, and rendered at dpi, so a 96-unit wide element gives dpi pixels.
        /// </summary>
        public static BitmapSource CreateImage(FrameworkElement element, double dpi)
        {
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));
            var width = (int)Math.Ceiling(element.DesiredSize.Width * dpi / 96);
            var height = (int)Math.Ceiling(element.DesiredSize.Height * dpi / 96);
            var bitmap = new RenderTargetBitmap(Math.Max(width, 1), Math.Max(height, 1), dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }
    }
}
