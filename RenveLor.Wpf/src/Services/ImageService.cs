/*
 * Decodes, inspects and re-encodes image bytes for the WPF layer, on top of ImageServiceBase.
 * Input bytes are decoded with GDI+ through ImageConverter and classified as BMP, JPEG, PNG or
 * GIF. A JPEG that needs no change is passed through as is; other images are re-saved, and every
 * non-JPEG format is written out as PNG. File loading applies the EXIF orientation first, while
 * the trace path lets the base class decide size and resolution. Size and DPI queries use WPF's
 * BitmapFrame instead of GDI+.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Structures;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using ImgE = System.Drawing.Imaging.EncoderValue;
using ImgPN = System.Drawing.Imaging.PixelFormat;

namespace RenveLor.Wpf.Services
{
    public class ImageService : ImageServiceBase
    {
        private const float RESOLUTION_WIN_DEFAULT = 96; //Windows 標準は 96dpi

        // JPEG の内部の Flags メンバ値が 4096 以上の場合は、正しい(と想定できる) DPI が設定されている
        private const int HAS_REAL_DPI = 4096;

        /// <summary>
        /// Overrides the base class's default resolution with the 96 dpi constant above.
        /// </summary>
        protected override float DefaultResolution => RESOLUTION_WIN_DEFAULT;

        /// <summary>
        /// 画像データからサイズと解像度の情報を取得
        /// </summary>
        /// <param name="imagedata">取得対象となる画像データ</param>
        /// <returns>サイズと解像度の情報</returns>
        public override (DoubleSize, Dpi) GetImageSizeAndDpi(byte[] imagedata)
        {
            using (var res = new MemoryStream(imagedata))
            {
                // BitmapFrame reports the size as pixel counts and the resolution as the dots per
                // inch stored in the data.
                var frame = BitmapFrame.Create(res);
                return (
                    new DoubleSize(frame.PixelWidth, frame.PixelHeight),
                    new Dpi(frame.DpiX, frame.DpiY)
                );
            }
        }

        public override ImageType GetImageType(byte[] data)
        {
            try
            {
                // OutOfMemoryException is rethrown to the caller; any other exception during
                // decoding becomes NG_TYPE.
                using var image = (Image)new ImageConverter().ConvertFrom(data);
                return GetImageType(image);
            }
            catch (OutOfMemoryException)
            {
                // GDI+ の何らかの例外が原因で、イメージの読み込みが中止された場合のすべてのメソッドでスローされます。
                // イメージ形式が認識されません。
                throw;
            }
            catch
            {
                // 対応していない
                return ImageType.NG_TYPE;
            }
        }

        private ImageType GetImageType(Image InImg)
        {
            // Compares RawFormat against the four supported formats in turn; anything else is
            // NG_TYPE.
            if (InImg.RawFormat.Equals(ImageFormat.Bmp)) { return ImageType.BMP; }
            if (InImg.RawFormat.Equals(ImageFormat.Jpeg)) { return ImageType.JPEG; }
            if (InImg.RawFormat.Equals(ImageFormat.Png)) { return ImageType.PNG; }
            if (InImg.RawFormat.Equals(ImageFormat.Gif)) { return ImageType.GIF; }
            return ImageType.NG_TYPE;  //判別不可
        }

        public override byte[] MakeTransmissionImage(byte[] SrcByteImage, double AlphaRate)
        {
            // AlphaRate outside 0..1 returns null. Both ends are allowed, so 0 gives a fully
            // transparent copy and 1 a fully opaque one.
            if (AlphaRate < 0 || AlphaRate > 1) { return null; }

            using var bmp = (Bitmap)new ImageConverter().ConvertFrom(SrcByteImage);
            // New 32-bit premultiplied ARGB bitmap of the same size, so the source's own alpha is
            // replaced rather than scaled: every pixel gets the same alpha.
            using var bmp2 = new Bitmap(bmp.Width, bmp.Height, ImgPN.Format32bppPArgb);

            //解像度をセット
            bmp2.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

            //ピクセル回り
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    // Alpha is truncated, e.g. AlphaRate 0.5 gives (int)127.5 = 127; the RGB
                    // channels are copied unchanged.
                    bmp2.SetPixel(x, y, Color.FromArgb((int)(255 * AlphaRate), c.R, c.G, c.B));
                }
            }
            using var ms = new MemoryStream();
            // The result is PNG whatever the source format, so the alpha channel is kept.
            bmp2.Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }

        /// <summary>
        /// Reads the EXIF Orientation tag (0x0112) and turns the image in place; returns true only
        /// when a rotation or flip was applied.
        /// </summary>
        private bool RotateImage(Image InImg)
        {
            //EXIF情報から Orientation を取得
            var o = InImg.PropertyItems.FirstOrDefault(item => item.Id == 0x0112);
            if (o == null) { return false; }
            byte[] exif1 = o.Value;

            // Only the first byte of the tag value is checked. Value 1 and anything outside 2 to 8
            // fall through to false; e.g. 6 rotates 90 degrees clockwise.
            switch (exif1[0])
            {
                case 2:
                    InImg.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    return true;
                case 3:
                    InImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    return true;
                case 4:
                    InImg.RotateFlip(RotateFlipType.Rotate180FlipX);
                    return true;
                case 5:
                    InImg.RotateFlip(RotateFlipType.Rotate90FlipX);
                    return true;
                case 6:
                    InImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    return true;
                case 7:
                    InImg.RotateFlip(RotateFlipType.Rotate270FlipX);
                    return true;
                case 8:
                    InImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    return true;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// 渡された画像イメージを、指定された形式のバイト配列に変換する。
        /// </summary>
        /// <param name="image">対象の画像イメージ</param>
        /// <param name="format">変換後の形式</param>
        /// <returns>変換したイメージ</returns>
        private byte[] ImageToByteArray(Image image, ImageFormat format)
        {
            byte[] imgData;
            using var ms = new MemoryStream();
            image.Save(ms, format);
            imgData = ms.ToArray();
            return imgData;
        }

        public override byte[] ReadImageByteData(string path)
        {
            // A null read returns null, and so does an unsupported format below.
            var fileService = CDI.Resolve<IFileService>();
            var fileData = fileService.ReadAllByte(path);
            if (fileData == null) return null;

            using var image = (Image)new ImageConverter().ConvertFrom(fileData);
            var format = GetImageType(image);
            if (format == ImageType.NG_TYPE) return null;

            var ret = RotateImage(image);
            // The orientation tag is removed after a rotation so viewers do not turn the already
            // upright pixels again.
            if (ret) { image.RemovePropertyItem(0x0112); }

            if (format != ImageType.JPEG) // jpeg 以外は PNG に形式を変更
            {
                return ImageToByteArray(image, ImageFormat.Png);
            }
            else
            {
                // A rotated JPEG is re-encoded to keep the new orientation; an unrotated one
                // returns the file bytes as read, avoiding a lossy re-encode.
                if (ret) { return ImageToByteArray(image, ImageFormat.Jpeg); }
                else { return fileData; } // jpeg かつ回転してない場合は読み込んだデータをそのまま使う
            }
        }

        public override byte[] GetImageByteDataForImageTrace(byte[] src)
        {
            if (src == null) return null;

            using var image = (Image)new ImageConverter().ConvertFrom(src);
            // Flags is captured so the DPI check can tell whether the JPEG carries a real
            // resolution.
            var imageFlags = image.Flags;
            var format = GetImageType(image);
            if (format == ImageType.NG_TYPE) return null;

            var r = ResizeImageSizeAndResolution(src, imageFlags, format);
            if (r.Changed)
            {
                // The decoded image is redrawn onto a new bitmap of the target size, stamped with
                // the target DPI, then encoded: JPEG stays JPEG, others become PNG.
                using var resizedImage = new Bitmap(r.Width, r.Height);
                // INFO: おそらくデータ上のサイズを変えているわけではなく Dpi しか変わらない
                resizedImage.SetResolution(r.XDpi, r.YDpi);
                using (var srcGraphics = Graphics.FromImage(resizedImage))
                {
                    srcGraphics.DrawImage(image, 0, 0, r.Width, r.Height);
                }

                if (format != ImageType.JPEG) // jpeg 以外は PNG に形式を変更
                {
                    return ImageToByteArray(resizedImage, ImageFormat.Png);
                }
                else
                {
                    return ImageToByteArray(resizedImage, ImageFormat.Jpeg);
                }
            }
            else // リサイズが発生しない場合
            {
                if (format != ImageType.JPEG) // jpeg 以外は PNG に形式を変更
                {
                    return ImageToByteArray(image, ImageFormat.Png);
                }
                else
                {
                    // An unchanged JPEG is returned through ToArray instead of being re-encoded.
                    return src.ToArray();
                }
            }
        }

        private (int Width, int Height, float XDpi, float YDpi, bool Changed) ResizeImageSizeAndResolution(byte[] imageData, int ImageFlags, ImageType ImageType)
        {
            // Default DPI is used for every GIF and for a JPEG whose flags lack the 4096 bit; e.g.
            // flags 4098 keep the stored DPI, flags 2 do not. PNG and BMP keep theirs.
            var useDefaultDpi = (ImageType == ImageType.JPEG && (ImageFlags & HAS_REAL_DPI) != HAS_REAL_DPI)
                              || ImageType == ImageType.GIF;
            return base.ResizeImageSizeAndResolution(imageData, useDefaultDpi);
        }
    }
}
