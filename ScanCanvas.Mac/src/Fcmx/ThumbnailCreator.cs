/*
 * Renders thumbnails of the canvas on macOS in three formats. The FCMX path captures the
 * background, main and align-mark views as PDF over one rectangle. It then scales them into a
 * single image with a fill colour and border, and returns it as base64. The tiling path converts
 * path geometries to Bezier paths, strokes them into an offscreen grayscale bitmap, and returns
 * PNG bytes. The FCM path strokes the same kind of paths without antialiasing, packs each pixel to
 * one bit, and hands the rows to CreateBitmapData.
 */
using ScanCanvas.Global;
using ScanCanvas.Structures;
using CoreGraphics;
using Foundation;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System;
using AppKit;
using ScanCanvas.Canvas;
using ScanCanvas.Geometry;

namespace ScanCanvas.Fcmx
{
    public class ThumbnailCreator : ThumbnailCreatorBase
    {
        /// <summary>
        /// Evaluated once, when the type is first used; true on macOS 10.14 or later, where the
        /// background view needs no forced display before capture.
        /// </summary>
        public static bool IsAfterMojave { get; } = NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(10, 14, 0));

        protected override string InnerCreateFCMXThumbnail(Rect Rect, ThumbnailSetting setting)
        {
            var canvasManager = Manager.CanvasManager;
            NSView alignMark = canvasManager.CanvasAlignMark.GetContainer<NSView>();
            SCLMainView mainView = canvasManager.CanvasView.GetContainer<SCLMainView>();
            NSView background = canvasManager.CanvasBack.GetContainer<NSView>();

            var conversion = Rect.ToCGRect();

            /// Background View has rendering delay. 
            /// So if we can not get any render result for first time.
            /// we render manually.
            if (!IsAfterMojave)
            {
                background.Display();
            }
            NSData backgroundData = background.DataWithPdfInsideRect(conversion);
            NSData alignMarkData = alignMark.DataWithPdfInsideRect(conversion);
            NSData mainViewData = mainView.DataWithPdfInsideRect(conversion);

            // A MaxSize of zero means no limit and uses the fixed SC-to-pixel ratio; otherwise the
            // smaller fit ratio keeps the aspect, e.g. a 200x100 rect with MaxWidth 100 and
            // MaxHeight 100 gives min(0.5, 1) = 0.5, so 100x50.
            double scale = setting.MaxSize == 0 ? UnitConverter.SCToPixel(1) :
            Math.Min(setting.MaxWidth / conversion.Width, setting.MaxHeight / conversion.Height);

            // Target rectangle at the origin, scaled and rounded to whole units; every layer is
            // stretched into it, whatever its own PDF size.
            CGRect adjustment = new CGRect(CGPoint.Empty, conversion.Size).Scale(scale).ToRoundedCGRect();
            using (var alignMarkImg = new NSImage(alignMarkData))
            {
                using (var mainViewImg = new NSImage(mainViewData))
                {
                    using (var backgroundImg = new NSImage(backgroundData))
                    {
                        NSImage image = new NSImage(adjustment.Size);

                        image.LockFocus();

                        var path = NSBezierPath.FromRect(adjustment);
                        path.LineWidth = 2f;

                        // Layer order sets z-order: fill colour first, then background, main view
                        // and align mark, each composited over the last, and the border stroked on
                        // top of all of them.
                        setting.BackColor.ToNSColor().SetFill();
                        path.Fill();
                        backgroundImg.DrawInRect(adjustment, new CGRect(CGPoint.Empty, backgroundImg.Size), NSCompositingOperation.SourceOver, 1f);
                        mainViewImg.DrawInRect(adjustment, new CGRect(CGPoint.Empty, mainViewImg.Size), NSCompositingOperation.SourceOver, 1f);
                        alignMarkImg.DrawInRect(adjustment, new CGRect(CGPoint.Empty, alignMarkImg.Size), NSCompositingOperation.SourceOver, 1f);

                        setting.BorderColor.ToNSColor().SetStroke();
                        path.Stroke();

                        image.UnlockFocus();
                        return image.NSImageToBase64(true);
                    }
                }
            }
        }

        protected override byte[] InnerCreateTilingThumbnail(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize)
        {
            // Tiling thumbnails use a thinner 0.8 stroke and an antialiased grayscale bitmap, so
            // thin lines come out as gray levels rather than being dropped.
            var pathList = datas.Select(data => ToNativePath(data, 0.8f)).ToList();
            return Create8BppImageData(CreateBitmapImageRep(imageSize.ToCGRect().Size, pathList, true)).ToArray();
        }

        protected override byte[] InnerCreateFCMThumbnail(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize)
        {
            var pathList = datas.Select(data => ToNativePath(data, 1)).ToList();
            // FCM thumbnails use a 1.0 stroke with antialiasing off, so every pixel is pure black
            // or white before it is packed to one bit.
            return Create1BppImageData(CreateBitmapImageRep(imageSize.ToCGRect().Size, pathList));
        }


        #region "CreateDIBthumbnail"

        /// <param name="antiAlias">Create grayscale will true</param>
        private NSBitmapImageRep CreateBitmapImageRep(CGSize imageSize, List<NSBezierPath> pathList, bool antiAlias = false)
        {
            // initialize bitmap
            var bitmap = new NSBitmapImageRep(IntPtr.Zero, (nint)imageSize.Width, (nint)imageSize.Height,
                8, 1, false, false, NSColorSpace.CalibratedWhite, 0, 0);
            // Bitmap is 8 bits per sample with one sample (white calibrated gray) and no alpha, so
            // each pixel is one byte; Create1BppImageData relies on this when it reads one byte
            // per pixel.
            bitmap.Size = imageSize;
            // set offscreen context
            NSGraphicsContext.GlobalSaveGraphicsState();
            // Drawing is redirected into the bitmap; the global save and restore around this put
            // the previous current context back afterwards.
            NSGraphicsContext.CurrentContext = NSGraphicsContext.FromBitmap(bitmap);
            NSGraphicsContext.CurrentContext.ShouldAntialias = antiAlias;
            // draw background
            NSColor.White.SetFill();
            NSGraphics.RectFill(new CGRect(CGPoint.Empty, imageSize));
            // draw paths
            NSColor.Black.SetStroke();
            // create path matrix
            NSAffineTransform matrix = new NSAffineTransform();
            // Flips the y axis: translate then scale maps a path point at y to height − y, so y =
            // 0 lands on the top row as in the geometry's top-down coordinates.
            matrix.Scale(1, -1);
            matrix.Translate(0, -imageSize.Height);
            matrix.Concat();

            foreach (var path in pathList)
            {
                path.Stroke();
            }
            NSGraphicsContext.GlobalRestoreGraphicsState();

            return bitmap;
        }

        private NSBezierPath ToNativePath((PathGeometry, bool) data, nfloat thickness)
        {
            var path = data.Item1.ToNativePathGeometry();
            path.LineWidth = thickness;
            // The flag marks a dashed path, drawn as alternating 1-unit on and 1-unit off
            // segments.
            if (data.Item2)
            {
                nfloat[] pattern = { 1f, 1f };
                path.SetLineDash(pattern, 0);
            }
            return path;
        }

        /// <summary>
        /// Maps a gray byte to 0..1; with the 0.9 threshold below, bytes 230 to 255 count as white.
        /// </summary>
        private static float GetBrightness(byte color)
        {
            return color / 255f;
        }

        private static NSData Create8BppImageData(NSBitmapImageRep image)
        {
            var size = image.Size;
            var origImg = new NSBitmapImageRep(IntPtr.Zero,
                                          (nint)size.Width, (nint)size.Height,
                                          8, 3, false, false,
                                          NSColorSpace.CalibratedRGB, 0, 0);
            origImg.Size = size;

            // Copies each gray pixel into all three RGB channels, so the PNG looks the same but is
            // stored as 8-bit RGB.
            for (int y = 0; y < image.PixelsHigh; y++)
            {
                for (int x = 0; x < image.PixelsWide; x++)
                {
                    var data = image.ColorAt(x, y);
                    data.GetComponents(out nfloat[] components);
                    origImg.SetColorAt(NSColor.FromCalibratedRgb(components[0], components[0], components[0]), x, y);
                }
            }

            return origImg.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png);
        }


        private static byte[] Create1BppImageData(NSBitmapImageRep image)
        {
            var size = image.Size;
            var height = (int)image.PixelsHigh;
            var width = (int)image.PixelsWide;
            var data = image.BitmapData;
            var rowSize = (int)image.BytesPerRow;

            var bitmap = new List<byte>();

            // Pads each packed row to a 4-byte multiple: width 10 packs into ceil(10/8) = 2 bytes,
            // and (4 − 2) % 4 = 2 padding bytes make a 4-byte row; a width of 32 needs none.
            var rest = (4 - (int)Math.Ceiling(size.Width / 8) % 4) % 4;
            var restBytes = new byte[rest];

            for (int y = 0; y < height; y++)
            {
                // Reads width bytes from the start of row y; BytesPerRow is used as the stride
                // because the bitmap may pad its rows.
                var row = ReadBytesFromIntPtr(data + y * rowSize, width);

                byte buf = 0;

                var rowImage = new List<byte>();
                for (int x = 0; x < width; x++)
                {
                    if (GetBrightness(row[x]) >= 0.9f)
                    {
                        // Bits are packed most significant first, so pixel x = 0 sets 0x80 and x =
                        // 7 sets 0x01; a set bit means a white pixel.
                        buf |= (byte)(1 << (7 - (x % 8)));
                    }
                    // A byte is flushed after every eighth pixel, and also at the last pixel so a
                    // partial final byte is kept with its unused low bits zero.
                    if (x % 8 == 7 || x == width - 1)
                    {
                        rowImage.Add(buf);
                        buf = 0;
                    }
                }
                if (rest > 0)
                {
                    rowImage.AddRange(restBytes);
                }
                // Each row is inserted at the front, so the finished buffer holds rows bottom-up:
                // the last image row comes first.
                bitmap.InsertRange(0, rowImage);
            }
            return CreateBitmapData((int)size.Width, (int)size.Height, bitmap);
        }

        static byte[] ReadBytesFromIntPtr(IntPtr ptr, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            return bytes;
        }
        #endregion "CreateDIBthumbnail"
    }
}
