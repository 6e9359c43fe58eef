using ScanCanvas.Figure.Svg.BasicShapes;

namespace ScanCanvas.Figure.Paint
{
    /// <summary>
    /// SVGのクリッピングパスです。
    /// </summary>
    public class SvgClipPathPaint : IPaint
    {
        /// <summary>
        /// SVGのクリッピングパスを取得します。
        /// </summary>
        public SvgClipPath ClipPath { get; }

        /// <summary>
        /// SVGのクリッピングパスを初期化します。
        /// </summary>
        /// <param name="clipPath">SVGのクリッピングパス</param>
        public SvgClipPathPaint(SvgClipPath clipPath)
        {
            ClipPath = clipPath;
        }

        public long Color => 0;

        /// <summary>
        /// 自塗装の解析を行います。
        /// </summary>
        /// <param name="defaultColor">既定の色</param>
        /// <returns>解析後の新しい塗装。解析できない場合は null</returns>
        public IPaint Parse(long defaultColor = 0xFF000000)
        {
            return this;
        }
    }
}
