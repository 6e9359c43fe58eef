using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ScanCanvas.Geometry;
using PathGeometry = ScanCanvas.Geometry.PathGeometry;
using Rect = ScanCanvas.Structures.Rect;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// WPFでサムネイルを描きます: a base64 PNG of a canvas area for FCMX, a 1-bit bottom-up BMP
    /// of the cut paths for FCM, and an RGB PNG of paths for tiling.
    /// </summary>
    public class ThumbnailCreator : ThumbnailCreatorBase
    {
        /// <summary>
        /// The back, figure and align mark canvases are drawn in that order over the back colour,
        /// each cut to the area, which is in the figure canvas's coordinates shifted by its
        /// position; the border is stroked last, half of its 2 pixels inside the image.
        /// </summary>
        protected override string InnerCreateFCMXThumbnail(Rect rect, ThumbnailSetting setting)
        {
            var canvasManager = Manager.CanvasManager;
            var view = canvasManager.CanvasView;
            var viewElement = view.GetContainer<UIElement>();
            // MaxSize 0 means no limit: one canvas unit is SCToPixel(1) pixels. Otherwise the area
            // fits MaxWidth x MaxHeight, keeping its aspect.
            double scale = setting.MaxSize == 0 ? UnitConverter.SCToPixel(1) : Math.Min(setting.MaxWidth / rect.Width, setting.MaxHeight / rect.Height);
            var size = new Size(Math.Round(rect.Width * scale), Math.Round(rect.Height * scale));
            var output = new System.Windows.Rect(size);
            var area = new System.Windows.Point(rect.Left - view.Pos.X, rect.Top - view.Pos.Y);

            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(setting.BackColor.ToBrush(), null, output);
                foreach (var layer in new IViewWrapper[] { canvasManager.CanvasBack, view, canvasManager.CanvasAlignMark })
                {
                    var element = layer.GetContainer<UIElement>();
                    if (element == null) continue;
                    var topLeft = viewElement.TranslatePoint(area, element);
                    var brush = new VisualBrush(element)
                    {
                        ViewboxUnits = BrushMappingMode.Absolute,
                        Viewbox = new System.Windows.Rect(topLeft, new Size(rect.Width, rect.Height)),
                        Stretch = Stretch.Fill
                    };
                    dc.DrawRectangle(brush, null, output);
                }
                dc.DrawRectangle(null, new Pen(setting.BorderColor.ToBrush(), 2), output);
            }
            var bitmap = new RenderTargetBitmap(Math.Max((int)size.Width, 1), Math.Max((int)size.Height, 1), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return SCUIElements.ImageUtil.BitmapSourceToBase64(bitmap);
        }

        /// <summary>
        /// Lines 0.8 wide with antialiasing, so edges stay grey in the RGB PNG.
        /// </summary>
        protected override byte[] InnerCreateTilingThumbnail(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize)
        {
            var bitmap = Render(datas, imageSize, 0.8, true);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(bitmap, PixelFormats.Rgb24, null, 0)));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Lines 1 wide without antialiasing, packed to 1 bit per pixel: a set bit is white, that
        /// is a brightness of 0.9 (230) or more. Rows are padded to 4 bytes and stored bottom-up.
        /// </summary>
        protected override byte[] InnerCreateFCMThumbnail(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize)
        {
            var bitmap = Render(datas, imageSize, 1, false);
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            var stride = width * 4;
            var pixels = new byte[stride * height];
            bitmap.CopyPixels(pixels, stride, 0);

            // Padding bytes per row; e.g. width 100 needs 13 bytes, so 3 more make 16.
            var rest = (4 - (int)Math.Ceiling(width / 8.0) % 4) % 4;
            var rows = new List<byte>();
            for (int y = 0; y < height; y++)
            {
                var row = new List<byte>();
                byte buf = 0;
                for (int x = 0; x < width; x++)
                {
                    // The pixels are grey, so the red byte of the BGRA pixel is the brightness.
                    if (pixels[y * stride + x * 4 + 2] / 255f >= 0.9f)
                    {
                        buf |= (byte)(1 << (7 - (x % 8)));
                    }
                    if (x % 8 == 7 || x == width - 1)
                    {
                        row.Add(buf);
                        buf = 0;
                    }
                }
                row.AddRange(new byte[rest]);
                // Inserting at the front puts the bottom row first.
                rows.InsertRange(0, row);
            }
            return CreateBitmapData(width, height, rows);
        }

        /// <summary>
        /// Strokes the paths in black on white at one pixel per unit; a path with a cut line is
        /// dashed one unit on, one off.
        /// </summary>
        private static RenderTargetBitmap Render(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize, double thickness, bool antiAlias)
        {
            var visual = new DrawingVisual();
            RenderOptions.SetEdgeMode(visual, antiAlias ? EdgeMode.Unspecified : EdgeMode.Aliased);
            var solid = new Pen(Brushes.Black, thickness);
            var dashed = new Pen(Brushes.Black, thickness) { DashStyle = new DashStyle(new[] { 1.0 / thickness, 1.0 / thickness }, 0) };
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new System.Windows.Rect(0, 0, imageSize.Width, imageSize.Height));
                foreach (var (geometry, isLine) in datas)
                {
                    dc.DrawGeometry(null, isLine ? dashed : solid, geometry.ToNativePathGeometry(Geometry.FillRule.Nonzero));
                }
            }
            var bitmap = new RenderTargetBitmap(Math.Max((int)imageSize.Width, 1), Math.Max((int)imageSize.Height, 1), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
    }
}
