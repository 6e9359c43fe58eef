using System;
using ScanCanvas.Structures;
using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// 基本イメージサービス
    /// </summary>
    public abstract class ImageServiceBase : IImageService
    {
#region 定数定義
        /// <summary>
        /// 透過率最小値
        /// </summary>
        protected const double ALPHA_RATE_MIN = 0.0;
        
        /// <summary>
        /// 透過率最大値
        /// </summary>
        protected const double ALPHA_RATE_MAX = 1.0;
        
        /// <summary>
        /// サイズの下限
        /// </summary>
        private const int IMAGE_LIMIT_SIZE_W = 5;
        /// <summary>
        /// Images narrower or shorter than 5 pixels are rejected by GetImageInfo.
        /// </summary>
        private const int IMAGE_LIMIT_SIZE_H = 5;

        /// <summary>
        /// 解像度の下限
        /// </summary>
        private const int IMAGE_LIMIT_RESOLUTION_X = 1;
        private const int IMAGE_LIMIT_RESOLUTION_Y = 1;

        /// <summary>
        /// px を mmに変換する際に利用
        /// </summary>
        private const float RESOLUTION_CONVERT_MAX = 150f;
        /// <summary>
        /// Target resolution used when an image reports a resolution below 10 dpi; 150 is the
        /// ceiling above which the image is scaled down.
        /// </summary>
        private const float RESOLUTION_CONVERT_MIN = 96f;

        /// <summary>
        /// 全体画像倍率変換値
        /// </summary>
        protected abstract float DefaultResolution { get; }
#endregion
        
        /// <summary>
        /// 画像のサイズと解像度を取得
        /// </summary>
        /// <param name="imagedata">画像のバイナリ</param>
        /// <returns>サイズと解像度</returns>
        public abstract ValueTuple<DoubleSize, Dpi> GetImageSizeAndDpi(byte[] imagedata);

        /// <summary>
        /// 既定の解像度を取得する
        /// </summary>
        /// <returns>解像度</returns>
        public Dpi GetScreenDpi()
        {
            // The same value is used for both axes, so the screen is treated as having square
            // pixels.
            return new Dpi(DefaultResolution, DefaultResolution);
        }

        /// <summary>
        /// 利用できる画像フォーマットかをチェック
        /// </summary>
        /// <returns>true 利用できる false 利用できない</returns>
        public bool ImageFormatChk(string path)
        {
            // A null read is treated as an unusable format rather than an error.
            var b = CDI.Resolve<IFileService>().ReadAllByte(path);
            if (b == null)
                return false;

            var chkType = GetImageType(b);
            if (chkType == ImageType.NG_TYPE)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// 画像トレースに適したサイズ変更倍率を返却する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public double GetScaleForImageTrace(byte[] data)
        {
            var size = GetImageSizeAndDpi(data);
            var srcSize = size.Item1;
            var srcDpi = size.Item2;

            

            // 半分のサイズしきい値(横のみ判定)
            var halfThreshold = 18 * srcDpi.HorizontalDpi / srcSize.W;
            // The result is never below 1.0. Example: a 3600 px wide image at 72 dpi gives
            // 18*72/3600 = 0.36, so the scale is about 2.78; a 600 px image gives 2.16, which is
            // clamped to 1.0.
            return 1.0 / Math.Min(halfThreshold, 1.0);
        }

        /// <summary>
        /// 画像の情報を取得する
        /// </summary>
        /// <param name="ImageByteData">画像のバイト列</param>
        /// <param name="Width">画像の幅</param>
        /// <param name="Height">画像の高さ</param>
        /// <param name="Xdpi">解像度(X方向)</param>
        /// <param name="Ydpi">解像度(Y方向)</param>
        /// <param name="ImgType">画像タイプ</param>
        /// <returns>成否</returns>
        public bool GetImageInfo(byte[] ImageByteData, ref int Width, ref int Height, ref float Xdpi, ref float Ydpi, ref ImageType ImgType)
        {
            if (ImageByteData == null || ImageByteData.Length == 0)
            {
                return false;
            }

            var value = GetImageSizeAndDpi(ImageByteData);
            var size = value.Item1;
            var dpi = value.Item2;

            // Size and resolution are checked before the format, so a tiny image fails even when
            // its format is supported.
            if (size.W < IMAGE_LIMIT_SIZE_W || size.H < IMAGE_LIMIT_SIZE_H ||
                dpi.HorizontalDpi < IMAGE_LIMIT_RESOLUTION_X || dpi.VerticalDpi < IMAGE_LIMIT_RESOLUTION_Y)
            {
                return false;
            }

            // Fractional sizes are truncated toward zero, not rounded.
            Width = (int)size.W;
            Height = (int)size.H;
            Xdpi = dpi.HorizontalDpi;
            Ydpi = dpi.VerticalDpi;
            ImgType = GetImageType(ImageByteData);
            // The ref outputs are already written when the type turns out to be unusable and false
            // is returned.
            return ImgType != ImageType.NG_TYPE;
        }

        /// <summary>
        /// Resize image size and resolution if need.
        /// </summary>
        /// <param name="imageData">Image data.</param>
        /// <param name="assignDpi"> 解像度を張り付ける</param>
        /// <returns>(width, height, dpiHorizontal, dpiVertical, hasResized)</returns>
        protected (int, int, float, float, bool) ResizeImageSizeAndResolution(byte[] imageData, bool assignDpi)
        {
            var value = GetImageSizeAndDpi(imageData);
            var size = value.Item1;
            var dpi = value.Item2;
            var srcWidth = size.W;
            var srcHeight = size.H;
            var srcDpiH = dpi.HorizontalDpi;
            var srcDpiV = dpi.VerticalDpi;
            var hasResized = false;

            //Windows11対応：不正な解像度属性はexe側より、DefaultResolutionで張り直しされる
            if (assignDpi) {
                // Once the resolution is overridden, the result always reports a resize, even when
                // the size itself is unchanged.
                srcDpiV = DefaultResolution;
                srcDpiH = DefaultResolution;
                hasResized = true;
            }

            // Scale the image size so that the size is half or smaller than the screen size.
            var halfThreshold = 18 * srcDpiH / size.W;
            if (halfThreshold < 1.0)
            {
                srcWidth = (int)Math.Round(size.W * halfThreshold);
                srcHeight = (int)Math.Round(size.H * halfThreshold);
                hasResized = true;
            }

            //解像度が規定値より極端に小さい時はresize範囲値に収まるまで画像を大きくする
            if (10 > srcDpiH || 10 > srcDpiV) {
                // This scale is computed from the image's own dpi, not from any value assigned
                // above. Example: 5x4 dpi gives 96/5 = 19.2, which yields 96x76.8 dpi. The pixel
                // size is left unchanged here.
                var conversionScale = RESOLUTION_CONVERT_MIN / Math.Max(dpi.HorizontalDpi, dpi.VerticalDpi);

                srcDpiV = conversionScale * dpi.VerticalDpi;
                srcDpiH = conversionScale * dpi.HorizontalDpi;

                hasResized = true;
            }

            // Scale the image size so that the resolution is smaller than RESOLUTION_CONVERT_MAX
            if (RESOLUTION_CONVERT_MAX < srcDpiH || RESOLUTION_CONVERT_MAX < srcDpiV)
            {

                // The scale is taken from the original dpi while being applied to the already
                // reduced pixel size, so the two reductions compound. Example: 300 dpi gives a
                // factor of 0.5.
                var conversionScale = RESOLUTION_CONVERT_MAX / Math.Max(dpi.HorizontalDpi, dpi.VerticalDpi);

                srcDpiV = conversionScale * dpi.VerticalDpi;
                srcDpiH = conversionScale * dpi.HorizontalDpi;

                srcWidth = (int)Math.Round(srcWidth * conversionScale);
                srcHeight = (int)Math.Round(srcHeight * conversionScale);
                hasResized = true;
            }

            return ((int)srcWidth, (int)srcHeight, srcDpiH, srcDpiV, hasResized);
        }
        /// <summary>
        /// 転写用画像を作る
        /// </summary>
        /// <param name="SrcByteImage">ソース画像のバイナリ</param>
        /// <param name="AlphaRate">透過率</param>
        /// <returns>転写用画像のバイナリ</returns>
        public abstract byte[] MakeTransmissionImage(byte[] SrcByteImage, double AlphaRate);

        /// <summary>
        /// 指定したファイルのバイナリを返す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public abstract byte[] ReadImageByteData(string path);

        /// <summary>
        /// 画像フォーマットのタイプを返す
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract ImageType GetImageType(byte[] data);

        /// <summary>
        /// 画像trace用の画像データ作成処理
        /// </summary>
        /// <param name="data">画像のバイナリ</param>
        /// <returns>作成した画像のバイナリ</returns>
        public abstract byte[] GetImageByteDataForImageTrace(byte[] data);
    }
}
