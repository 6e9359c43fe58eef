/*
 * Produces canvas thumbnails in three forms. The FCM and tiling paths pick the free forms to draw
 * and build a transform mapping canvas coordinates into a pixel frame. They then pass lazily built
 * pairs of transformed path geometry and a has-line flag to abstract renderers supplied by
 * subclasses. The FCMX path instead applies a ThumbnailSetting for the length of a using block,
 * works out the visible region and scale, and hands that rectangle to its renderer before the
 * canvas state is restored on dispose. Static tables give per-mat sizes and margins, and
 * CreateBitmapData packs rendered rows behind a fixed header.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.Tiling;
using System;
using System.Collections.Generic;
using System.Linq;
using static ScanCanvas.Fcmx.ThumbnailSetting;

namespace ScanCanvas.Fcmx
{
    public abstract class ThumbnailCreatorBase : IThumbnailCreator
    {
        /// <summary>
        /// Must be set before any Create method is called, since every one reads the canvas and
        /// objects through it.
        /// </summary>
        public IManager Manager { get; set; }

        /// <summary>
        /// The as-cast means every free form passed here must be a BaseFreeForm, otherwise the call
        /// throws a NullReferenceException. The flag is true when the line property is nonzero.
        /// </summary>
        private (PathGeometry, bool) GetFreeFormData(IFreeForm freeForm, Transform transform)
        {
            var pathGeometry = (freeForm as BaseFreeForm).GetActualPathGeometry();
            pathGeometry.Transform = transform;
            var isLineExists = freeForm.LineProp.Line != 0;

            return (pathGeometry, isLineExists);
        }

        public byte[] CreateFCMThumbnail()
        {
            var canvasMatTypePattern = Manager.CanvasManager.TypeForFCM;
            // The four offsets are margins: the first two are added before the content (x, then
            // y), and the last two after it.
            var offsets = GetOffset(canvasMatTypePattern);
            var canvasSize = GetCanvasSize(canvasMatTypePattern);
            var sheetSize = GetSheetSize(canvasMatTypePattern);
            // E.g. Inch12P: 82 + 3 + 3 by 82 + 4 + 2 gives an 88 by 88 image.
            var imageSize = new Rect(0, 0, canvasSize.W + offsets[0] + offsets[2], canvasSize.H + offsets[1] + offsets[3]);
            // Uniform scale that fits the sheet into the canvas size; for Inch12P, min(82/29667,
            // 82/29880) = 82/29880, about 0.00274.
            var ratio = Math.Min(canvasSize.W / sheetSize.W, canvasSize.H / sheetSize.H);

            // Applied in order: shift the canvas origin, scale about the origin, then move past
            // the leading margins.
            var transform = new TransformGroup(new Transform[] {
                new TranslateTransform(-300, -300),
                new ScaleTransform(ratio, ratio, 0, 0),
                new TranslateTransform(offsets[0], offsets[1]) });
            // For this type the result is rotated by 90 and then shifted by the image width, after
            // the margin shift.
            if (canvasMatTypePattern == CanvasMatType.RollFeederL)
            {
                transform.Add(new RotateTransform(90));
                transform.Add(new TranslateTransform(imageSize.Width, 0));
            }
            // The query is deferred: GetFreeFormData runs, and assigns the transform to each
            // geometry, only when the subclass enumerates it, and again on every further
            // enumeration.
            var freeForms = Manager.GetAllObjectsOnLayer<IFreeForm>()
                .Where(f => f.CanExportFCM())
                .Select(f => GetFreeFormData(f, transform));
            return InnerCreateFCMThumbnail(freeForms, imageSize);
        }

        /// <summary>
        /// Fits the tiling bounds into a 250 by 250 area centred in a 252 by 252 image, leaving one
        /// pixel of border on each side; the bounds centre maps to the image centre (126, 126).
        /// Forms in excludes, hidden forms and forms not flagged as ScanNCut objects are skipped.
        /// </summary>
        public byte[] CreateTilingThumbnail(IEnumerable<IFreeForm> excludes)
        {
            int borderSize = 1;
            var size = new Rect(0, 0, 250, 250);
            var bounds = TileSetting.GetBoundsForFcm(Manager);
            var imageSize = new Rect(0, 0, size.Width + borderSize * 2, size.Height + borderSize * 2);
            var ratio = Math.Min(size.Width / bounds.Width, size.Height / bounds.Height);
            var transform = new TransformGroup(new Transform[] {
                new TranslateTransform(-bounds.CenterX, -bounds.CenterY),
                new ScaleTransform(ratio, ratio),
                new TranslateTransform(imageSize.CenterX, imageSize.CenterY) });
            var freeForms = Manager.GetAllObjectsOnLayer<IFreeForm>()
                .Except(excludes)
                .Where(f => f.Visible && f.IsScanNCutObject)
                .Select(f => GetFreeFormData(f, transform));
            return InnerCreateTilingThumbnail(freeForms, imageSize);
        }

        /// <summary>
        /// The applier swaps in the setting's canvas options on entry and restores them when the
        /// using block ends, so everything here, including the renderer call, sees the thumbnail
        /// options. The renderer gets the region in canvas units, and ratio sets the stroke widths.
        /// </summary>
        public string CreateFCMXThumbnail(ThumbnailSetting setting)
        {
            using (var applier = setting.ApplySetting(Manager))
            {
                var cm = Manager.CanvasManager;
                var back = cm.CanvasBack;
                var backSize = back.GetMatBackSize(back.Type);
                var matSize = back.GetMatSize(back.Type);
                var scrollPos = cm.CanvasView.Pos;

                if (setting.Area == ThumbnailArea.MatBack)
                {
                    // Moves the origin up and left by half the size difference, so a region of the
                    // back size is centred around the mat.
                    scrollPos.X -= (backSize.W - matSize.W) / 2;
                    scrollPos.Y -= (backSize.H - matSize.H) / 2;
                }
                if (setting.Area == ThumbnailArea.Mat)
                {
                    backSize = matSize;
                }
                else if (setting.Area == ThumbnailArea.Artboard)
                {
                    backSize = back.CanvasArea.Size; // 選択オブジェクトがあるときに「アートボード」を「プレビュー」する場合があり、これは「アートボード」で縮尺を計算する必要がある
                }
                else if (setting.Area == ThumbnailArea.Custom)
                {
                    var rect = setting.ThumbnailRect;
                    backSize = rect.Size;
                    scrollPos.AddXY(rect.TopLeft);
                }
                // A MaxSize of 0 uses a fixed unit conversion; otherwise the region is fitted into
                // MaxWidth by MaxHeight. E.g. a 500 by 250 region with 256 by 256 gives min(0.512,
                // 1.024) = 0.512.
                var ratio = setting.MaxSize == 0 ? UnitConverter.SCToPixel(1) : Math.Min(setting.MaxWidth / backSize.W, setting.MaxHeight / backSize.H);

                if (setting.MonoImage && setting.StrokeThickness.HasValue)
                {
                    foreach (var freeForm in Manager.GetAllObjects<IFreeForm>())
                    {
                        // Dividing by ratio makes the stroke come out at the requested width after
                        // scaling. This runs after ApplySetting, so it overrides the default
                        // thickness set there for mono images, and it covers all free forms, not
                        // only those on the layer.
                        freeForm.SetStrokeThickness(setting.StrokeThickness.Value / ratio, UnitConverter.Unit.sc);
                    }
                }
                if (setting.Area == ThumbnailArea.Custom)
                {
                    // Grows the custom region by 1 / ratio, which is one output pixel at this
                    // scale; ratio is computed from the unenlarged size first.
                    var toInflate = new Rect(scrollPos, backSize).Inflate(1 / ratio);
                    backSize = toInflate.Size;
                    scrollPos = toInflate.TopLeft;
                }

                // One output pixel in canvas units; the applier's Dispose resets it to null.
                cm.CanvasBack.CustomStrokeThickness = 1 / ratio;
                return InnerCreateFCMXThumbnail(new Rect(scrollPos, backSize), setting);
            }
        }

        /// <summary>
        /// Subclasses render the pairs into the given image size and return the encoded bytes.
        /// </summary>
        protected abstract byte[] InnerCreateFCMThumbnail(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize);
        protected abstract byte[] InnerCreateTilingThumbnail(IEnumerable<(PathGeometry, bool)> datas, Rect imageSize);
        /// <summary>
        /// Renders the canvas region Rect under the given setting, while that setting is still
        /// applied.
        /// </summary>
        protected abstract string InnerCreateFCMXThumbnail(Rect Rect, ThumbnailSetting setting);

        /// <summary>
        /// Per-mat-type canvas size used by CreateFCMThumbnail; types not listed get a default
        /// DoubleSize.
        /// </summary>
        public static DoubleSize GetCanvasSize(CanvasMatType canvasMatType)
        {
            switch (canvasMatType)
            {
                case CanvasMatType.Inch12P:
                    return new DoubleSize(82, 82);
                case CanvasMatType.Inch24P:
                    return new DoubleSize(58, 118);
                case CanvasMatType.RollFeederP:
                    return new DoubleSize(58, 118);
                case CanvasMatType.RollFeederL:
                    return new DoubleSize(58, 118);
                default:
                    return new DoubleSize();
            }
        }
        /// <summary>
        /// Per-mat-type block size table; types not listed get a default DoubleSize.
        /// </summary>
        public static DoubleSize GetBlockSize(CanvasMatType canvasMatType)
        {
            switch (canvasMatType)
            {
                case CanvasMatType.Inch12P:
                    return new DoubleSize(3, 3);
                case CanvasMatType.Inch24P:
                    return new DoubleSize(3, 4);
                case CanvasMatType.RollFeederP:
                    return new DoubleSize(3, 4);
                case CanvasMatType.RollFeederL:
                    return new DoubleSize(3, 4);
                default:
                    return new DoubleSize();
            }
        }
        /// <summary>
        /// Margins in the order read by CreateFCMThumbnail: leading x, leading y, trailing x,
        /// trailing y. RollFeederL holds the Inch24P margin values in a different order. Unlisted
        /// types get four zeros.
        /// </summary>
        public static int[] GetOffset(CanvasMatType canvasMatType)
        {
            switch (canvasMatType)
            {
                case CanvasMatType.Inch12P:
                    return new[] { 3, 4, 3, 2 };
                case CanvasMatType.Inch24P:
                    return new[] { 14, 5, 6, 5 };
                case CanvasMatType.RollFeederP:
                    return new[] { 14, 5, 6, 5 };
                case CanvasMatType.RollFeederL:
                    return new[] { 5, 6, 5, 14 };
                default:
                    return new int[4];
            }
        }
        /// <summary>
        /// Sheet size per mat type; the canvas size is divided by it to get the scale.
        /// </summary>
        public static DoubleSize GetSheetSize(CanvasMatType canvasMatType)
        {
            switch (canvasMatType)
            {
                case CanvasMatType.Inch12P:
                    return new DoubleSize(29667, 29880);
                case CanvasMatType.Inch24P:
                    return new DoubleSize(29667, 60360);
                case CanvasMatType.RollFeederP:
                    return new DoubleSize(29667, 60360);
                case CanvasMatType.RollFeederL:
                    return new DoubleSize(29667, 60360);
                default:
                    return new DoubleSize();
            }
        }
        /// <summary>
        /// Builds a header, patches its size fields, then appends byteList unchanged. The caller
        /// must therefore supply pixel rows in the layout the header declares for the given width
        /// and height.
        /// </summary>
        protected static byte[] CreateBitmapData(int width, int height, List<byte> byteList)
        {
            var data = new List<byte>();
            data.AddRange(new byte[] { 0x42, 0x4d });
            data.AddRange(new byte[4]);
            data.AddRange(new byte[2]);
            data.AddRange(new byte[2]);
            data.AddRange(new byte[4]);
            data.AddRange(new byte[] { 40, 0, 0, 0 });//ヘッダーサイズ
            data.AddRange(BitConverter.GetBytes((uint)width));
            data.AddRange(BitConverter.GetBytes((uint)height));
            data.AddRange(new byte[] { 1, 0 });       //目標デバイスプレーン数
            data.AddRange(new byte[] { 1, 0 });       //色ビット数
            data.AddRange(new byte[4]);               //圧縮形式
            data.AddRange(new byte[4]);
            data.AddRange(new byte[] { 0xC4, 0x0E, 0x00, 0x00 });
            data.AddRange(new byte[] { 0xC4, 0x0E, 0x00, 0x00 });
            data.AddRange(new byte[] { 2, 0, 0, 0 });
            data.AddRange(new byte[] { 2, 0, 0, 0 });
            data.AddRange(new byte[] { 0x00, 0x00, 0x00, 0xFF });
            data.AddRange(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });

            // Once the fixed header is complete, its length is written at index 10 as the start of
            // the pixel data; after byteList is appended, the total length goes in at index 2.
            ReplaceData(data, BitConverter.GetBytes(data.Count), 10);
            data.AddRange(byteList);
            ReplaceData(data, BitConverter.GetBytes(data.Count), 2);
            return data.ToArray();
        }

        /// <summary>
        /// Overwrites bytes.Length bytes at startIndex in place, keeping the list length; the
        /// placeholder zeros written earlier must already be there.
        /// </summary>
        private static void ReplaceData(List<byte> data, byte[] bytes, int startIndex)
        {
            data.RemoveRange(startIndex, bytes.Length);
            data.InsertRange(startIndex, bytes);
        }
    }
}
