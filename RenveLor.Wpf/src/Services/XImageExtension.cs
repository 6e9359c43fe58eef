using PdfSharp.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// Turns a WPF image into a PDFsharp image.
    /// </summary>
    public static class XImageExtension
    {
        /// <summary>
        /// The image's bitmap goes over as PNG, so its pixels and resolution are kept.
        /// </summary>
        public static XImage ToXImage(this Image image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image.Source));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return XImage.FromStream(stream);
        }
    }
}
