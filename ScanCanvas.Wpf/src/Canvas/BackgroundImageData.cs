/*
 * Holds one background picture and the offset and size at which it sits on the canvas. The source
 * bytes are decoded into a bitmap and shown in an Image stretched to fill. DrawImage adds that
 * Image to a panel, places it by adding the stored offsets to the back rectangle's canvas
 * position, and hands out an Id on the first draw only.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ScanCanvas.Canvas {
    internal class BackgroundImageData {

        /// <summary>
        /// Counter shared by every instance, so Ids are unique and increasing across all
        /// backgrounds.
        /// </summary>
        private static int mId;

        /// <summary>
        /// Stays -1 until the first DrawImage, so a redraw keeps the Id the image already has.
        /// </summary>
        public int Id { get; private set; } = -1;

        public Image Image { get; }
        private double left;
        private double top;
        private double width;
        private double height;

        public BackgroundImageData(IBackgroundImage backgroundImage, double left, double top, double width, double height) : this(new MemoryStream(backgroundImage.Source), left, top, width, height) {
        }

        /// <summary>
        /// BitmapCacheOption.OnLoad decodes the whole image into memory when the frame is created,
        /// instead of reading it from the stream later.
        /// </summary>
        private BackgroundImageData(MemoryStream source, double left, double top, double width, double height) : this(BitmapFrame.Create(source, BitmapCreateOptions.None, BitmapCacheOption.OnLoad), left, top, width, height) {
        }

        private BackgroundImageData(BitmapFrame source, double left, double top, double width, double height) {
            Image = new Image {
                Stretch = Stretch.Fill,
                Source = source
            };
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
        }


        public void DrawImage(Panel panel, Rectangle back) {
            panel.Children.Add(Image);
            System.Windows.Controls.Canvas.SetLeft(Image, left + System.Windows.Controls.Canvas.GetLeft(back));
            System.Windows.Controls.Canvas.SetTop(Image, top + System.Windows.Controls.Canvas.GetTop(back));
            Image.Width = width;
            Image.Height = height;
            if (Id == -1) {
                Id = mId++;
            }
        }

    }
}
