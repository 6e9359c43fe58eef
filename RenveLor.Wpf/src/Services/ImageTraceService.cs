/*
 * Loads an image file and prepares it for a canvas. The bytes are decoded with System.Drawing and
 * NeedsConvert types are rejected. Exif orientation is then applied, the target pixel size and DPI
 * are computed, and the image is redrawn and re-encoded if anything changed. ReadImageByteData
 * starts that path, which runs convertImageByCanvasSpec, imageRotation,
 * resizeImageSizeAndResolution and ImageToByteArray in that order. GetImageInfo is a separate
 * check that reports size, DPI and type and rejects images below the minimum limits. The class
 * holds no state besides constants.
 */
using RenveLor.Core;
using RenveLor.Core.Services;
using System;
using System.Drawing;
using System.Linq;
using RenveLor.Core.Utils;
namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// Image操作クラス
    /// </summary>
    internal class ImageTraceService : IImageTraceService
    {
        /// <summary>
        /// 画像の最小幅
        /// </summary>
        private const int IMAGE_LIMIT_SIZE_W = 5;

        /// <summary>
        /// 画像の最小高さ
        /// </summary>
        private const int IMAGE_LIMIT_SIZE_H = 5;

        /// <summary>
        /// 画像の最小X解像度
        /// </summary>
        private const int IMAGE_LIMIT_RESOLUTION_X = 1;

        /// <summary>
        /// 画像の最小Y解像度
        /// </summary>
        private const int IMAGE_LIMIT_RESOLUTION_Y = 1;

        /// <summary>
        /// 変換後の最大解像度
        /// </summary>
        private const float RESOLUTION_CONVERT_MAX = 150f;

        /// <summary>
        /// 変換後の最小解像度
        /// </summary>
        private const float RESOLUTION_CONVERT_MIN = 96f;

        /// <summary>
        /// 画像フラグ：DPI情報あり
        /// </summary>
        private const int HAS_REAL_DPI = 4096;

        /// <summary>
        /// Windowsデフォルト解像度
        /// </summary>
        private const float RESOLUTION_WIN_DEFAULT = 96f;

        /// <summary>
        /// Exif回転情報のプロパティID
        /// </summary>
        private const int PROPARTY_ID_EXIF_ROTATION = 274;

        /// <summary>
        /// キャンバスに配置できる画像の最大サイズ(inch)
        /// </summary>
        private const float CANVAS_MAX_SIZE_IMAGE_INCH = 18f;

        /// <summary>
        /// キャンバスに配置できる画像の最小解像度
        /// </summary>
        private const float CANVAS_MIN_RESOLUTION = 10f;

        /// <summary>
        /// 画像情報取得
        /// </summary>
        /// <param name="ImageByteData">byte配列のImage</param>
        /// <param name="Width">取得するImage幅</param>
        /// <param name="Height">取得するImage高さ</param>
        /// <param name="Xdpi">取得するImageXDPI</param>
        /// <param name="Ydpi">取得するImageYDPI</param>
        /// <param name="ImgType">取得するImageType</param>
        /// <returns>Image取得結果</returns>
        public bool GetImageInfo(byte[] ImageByteData, ref int Width, ref int Height, ref float Xdpi, ref float Ydpi, ref ImageType ImgType)
        {
            if (ImageByteData == null || ImageByteData.Length == 0)
            {
                return false;
            }

            // DPI comes from ImageService.GetDpi on the raw bytes, not from the decoded Image's
            // resolution properties. This value is the one that is range-checked and returned.
            RenveLor.Core.Services.Dpi dispDpi = new ImageService().GetDpi(ImageByteData);

            using (Image img = (Image)new ImageConverter().ConvertFrom(ImageByteData))
            {
                // The image must be at least 5×5 pixels and report at least 1 dpi on each axis. If
                // it is rejected here, the ref outputs keep the caller's values.
                if (img.Width < IMAGE_LIMIT_SIZE_W || img.Height < IMAGE_LIMIT_SIZE_H ||
                    dispDpi.HorizontalDpi < IMAGE_LIMIT_RESOLUTION_X || dispDpi.VerticalDpi < IMAGE_LIMIT_RESOLUTION_Y)
                {
                    return false;
                }

                Width = img.Width;
                Height = img.Height;
                Xdpi = dispDpi.HorizontalDpi;
                Ydpi = dispDpi.VerticalDpi;
                ImgType = new ImageService().ImageTypeChk(img);

                // All five outputs have already been written at this point, so a NeedsConvert
                // result returns false with them filled in.
                if (ImgType == ImageType.NeedsConvert)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Exif回転情報による回転
        /// </summary>
        /// <param name="InImg">回転当画像</param>
        /// <returns>回転の有無</returns>
        private bool imageRotation(Image InImg)
        {
            // ①Exifの回転情報取得
            var pi = InImg.PropertyItems.FirstOrDefault(item => item.Id == PROPARTY_ID_EXIF_ROTATION);

            // Without an orientation property the image is left as it is.
            if (pi == null)
            {
                return false;
            }

            // Only the first byte of the property value is read. Values 2 to 8 map to the mirror
            // and rotate combinations below, while 1 or any other value means no change.
            // RotateFlip changes InImg in place, so for 5 to 8 its Width and Height are swapped
            // for every later step.
            switch (pi.Value[0])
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
                case 1:
                default:
                    return false;
            }
        }
        /// <summary>
        /// キャンバスに配置するImage変換
        /// </summary>
        /// <param name="SrcByteImage">変換するImage</param>
        /// <returns>変換したImage</returns>
        private byte[] convertImageByCanvasSpec(byte[] SrcByteImage)
        {
            // A null source gives null. ReadImageByteData passes null here when the file is
            // missing.
            if (SrcByteImage == null)
            {
                return null;
            }

            using (Image InImg = (Image)new ImageConverter().ConvertFrom(SrcByteImage))
            {
                // The flags are read before any rotation and passed on, so the JPEG branch of the
                // resize step can test HAS_REAL_DPI.
                int ImageFlags = InImg.Flags;
                Core.Services.ImageType ImageType = new ImageService().ImageTypeChk(InImg);

                // Types reported as NeedsConvert are not processed and give null.
                if (ImageType == Core.Services.ImageType.NeedsConvert)
                {
                    return null;
                }

                //Exif回転
                bool bNeedsConvert = imageRotation(InImg);

                // 解像度、サイズ変更対応
                Tuple<int, int, float, float, bool> imageSpec = resizeImageSizeAndResolution(InImg, ImageFlags, ImageType);
                // 値が変更されている場合は、出力画像も更新する
                if (imageSpec.Item5 || bNeedsConvert)
                {
                    // When the resize step changed anything or a rotation was applied, the image
                    // is drawn, scaled, into a new bitmap that has the target pixel size and the
                    // target DPI.
                    using (Bitmap outBMP = new Bitmap(imageSpec.Item1, imageSpec.Item2))
                    {
                        outBMP.SetResolution(imageSpec.Item3, imageSpec.Item4);

                        using (Graphics g = Graphics.FromImage(outBMP))
                        {
                            g.DrawImage(InImg, 0, 0, imageSpec.Item1, imageSpec.Item2);
                        }

                        // The output is JPEG only for JPEG input. Every other type is encoded as
                        // PNG.
                        if (ImageType != Core.Services.ImageType.JPEG)
                        {
                            return ImageToByteArray(outBMP, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        else
                        {
                            return ImageToByteArray(outBMP, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                    }

                }

                // For an unchanged image, non-JPEG input is still re-encoded as PNG. JPEG input
                // instead returns a copy of the original bytes, so its encoding and metadata are
                // kept.
                if (ImageType != Core.Services.ImageType.JPEG)
                {
                    return ImageToByteArray(InImg, System.Drawing.Imaging.ImageFormat.Png);
                }
                else
                {
                    //JPEG
                    return SrcByteImage.ToArray();
                }

            }
        }
        /// <summary>
        /// Image -> Byte[] 変換
        /// </summary>
        /// <param name="image">Image</param>
        /// <param name="format">ImageFormat</param>
        /// <returns>展開したImage(Byte配列)</returns>
        private byte[] ImageToByteArray(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
        {
            // Encodes the image into an in-memory stream in the given format and returns the
            // resulting bytes.
            using (var ms = new System.IO.MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// 画像の読み込み
        /// </summary>
        /// <param name="path">画像ファイルパス</param>
        /// <returns>読み込んだ画像のByte展開</returns>
        public byte[] ReadImageByteData(string path)
        {
            byte[] SrcByteImage = null;

            // A missing file leaves SrcByteImage null, and the conversion turns that into a null
            // result instead of an exception.
            if (!System.IO.File.Exists(path))
            {
                // 画像ファイルが見つからない場合は、スキップする
            }
            else
            {
                SrcByteImage = System.IO.File.ReadAllBytes(path);
            }
            return convertImageByCanvasSpec(SrcByteImage);
        }
        /// <summary>
        /// 画像サイズ・解像度の変更
        /// </summary>
        /// <param name="InImg">変更前画像</param>
        /// <param name="ImageFlags">画像のフラグ(dpi持ちかどうか)</param>
        /// <param name="ImageType">画像の種類</param>
        /// <returns>変更された画像のサイズ・解像度</returns>
        private Tuple<int, int, float, float, bool> resizeImageSizeAndResolution(Image InImg, int ImageFlags, Core.Services.ImageType ImageType)
        {
            // Returns (width, height, horizontal DPI, vertical DPI, changed). The steps run in
            // order, and each sees the values set by earlier ones. The exception is that the min
            // and max DPI steps scale from InImg's own resolution.
            int width = InImg.Width;
            int height = InImg.Height;
            float resolutionX = InImg.HorizontalResolution;
            float resolutionY = InImg.VerticalResolution;
            bool bIsChanged = false;

            // DPI情報が無いJPEG画像の場合はWindowsデフォルトに合わせる（ToASJ10）
            if (ImageType == Core.Services.ImageType.JPEG)
            {
                // A JPEG without the real-DPI flag is set to 96×96 dpi, whatever its header
                // reported.
                if ((ImageFlags & HAS_REAL_DPI) != HAS_REAL_DPI)
                {
                    resolutionY = RESOLUTION_WIN_DEFAULT;
                    resolutionX = RESOLUTION_WIN_DEFAULT;
                    bIsChanged = true;
                }
            }
            // DPI情報が一致しないBitmap画像の場合はWindowsデフォルトに合わせる（ToASJ8）
            else if (ImageType == Core.Services.ImageType.BMP)
            {
                // A bitmap is set to 96×96 dpi if either axis differs from 96.
                if (InImg.HorizontalResolution != RESOLUTION_WIN_DEFAULT
                    || InImg.VerticalResolution != RESOLUTION_WIN_DEFAULT)
                {
                    resolutionY = RESOLUTION_WIN_DEFAULT;
                    resolutionX = RESOLUTION_WIN_DEFAULT;
                    bIsChanged = true;
                }
            }

            // ToASJ11:       画像領域が18inchを超える場合は小さくする
            var dpi = InImg.Width / resolutionX;
            // Despite its name, dpi holds the image width in inches, and only the width is
            // checked. Example: 3000 px at 96 dpi is 31.25 in, which is over 18. Both sides are
            // then scaled by 18/31.25 = 0.576, giving a width of 1728 px.
            if (dpi > CANVAS_MAX_SIZE_IMAGE_INCH)
            {
                width = (int)Math.Round(InImg.Width * (CANVAS_MAX_SIZE_IMAGE_INCH / dpi));
                height = (int)Math.Round(InImg.Height * (CANVAS_MAX_SIZE_IMAGE_INCH / dpi));
                bIsChanged = true;
            }

            //ToASJ12:      DPIが10未満の場合は96にして大きくする
            if (CANVAS_MIN_RESOLUTION > resolutionX || CANVAS_MIN_RESOLUTION > resolutionY)
            {
                // If either DPI is below 10, both are scaled so that the larger original DPI
                // becomes 96, keeping their ratio. For example, 5×4 dpi gives a factor of 19.2 and
                // a result of 96×76.8 dpi. This step does not change the pixel counts.
                bIsChanged = true;
                var fTimes = RESOLUTION_CONVERT_MIN / Math.Max(InImg.HorizontalResolution, InImg.VerticalResolution);
                resolutionY = fTimes * InImg.VerticalResolution;
                resolutionX = fTimes * InImg.HorizontalResolution;
            }
            //ToASJ13:      DPIが150を超える場合は150にして小さくする
            if (RESOLUTION_CONVERT_MAX < resolutionX || RESOLUTION_CONVERT_MAX < resolutionY)
            {
                // If either axis is above 150 dpi, the DPI is scaled so the larger becomes 150,
                // and the pixel size shrinks by the same factor. Example: 3000×2000 px at 300 dpi
                // is 10 in wide, under 18, so the factor 0.5 gives 1500×1000 px at 150 dpi.
                // Bitmaps are at 96 dpi by this point, so this step never applies to them.
                bIsChanged = true;
                var fTimes = RESOLUTION_CONVERT_MAX / Math.Max(InImg.HorizontalResolution, InImg.VerticalResolution);
                resolutionY = fTimes * InImg.VerticalResolution;
                resolutionX = fTimes * InImg.HorizontalResolution;
                width = (int)Math.Round(width * fTimes);
                height = (int)Math.Round(height * fTimes);
            }
            return Tuple.Create(width, height, resolutionX, resolutionY, bIsChanged);
        }
    }
}
