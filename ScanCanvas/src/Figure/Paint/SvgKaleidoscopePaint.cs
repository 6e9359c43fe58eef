using System.Globalization;
using System.Xml.Linq;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;
using Point2D = ScanCanvas.Geometry.Point2D;
using Vector2D = ScanCanvas.Geometry.Vector2D;

namespace ScanCanvas.Figure.Paint
{
    /// <summary>
    /// 万華鏡のように、四分割で二次元的に展開したBase64ビットマップです。
    /// </summary>
    public class SvgKaleidoscopePaint : SvgPatternPaint, IPaint
    {
        /// <summary>
        /// セッションビューによる<see cref="FreeFormCircle"/> の中心座標　or <see cref="FreeFormRectangle"/> の右下座標
        /// </summary>
        private DoublePoint location;

        /// <summary>
        /// セッションビューによる<see cref="FreeFormCircle"/> の中心座標　or <see cref="FreeFormRectangle"/> の右下座標
        /// </summary>
        public DoublePoint Location
        {
            get { return location; }
            set
            {
                location = value;
                originalPatternString = null;
            }
        }

        /// <summary>
        /// SVGのパターンから、万華鏡のSVGのパターンを初期化します。
        /// </summary>
        /// <param name="pattern">SVGのパターン</param>
        /// <param name="location">セッションビューによる<see cref="FreeFormCircle"/> の中心座標　or <see cref="FreeFormRectangle"/> の右下座標</param>
        public SvgKaleidoscopePaint(SvgPattern pattern, DoublePoint location) : base(pattern)
        {
            // Set through the property so the cached pattern string is cleared here as well.
            Location = location;
        }

        /// <summary>
        /// Svg Pattern Paint から、万華鏡のSVGのパターンを初期化します。
        /// </summary>
        /// <param name="pattern">SVGのパターン</param>
        /// <param name="location">セッションビューによる<see cref="FreeFormCircle"/> の中心座標　or <see cref="FreeFormRectangle"/> の右下座標</param>
        public SvgKaleidoscopePaint(SvgPatternPaint pattern, DoublePoint location) : base(
            pattern.X,
            pattern.Y,
            pattern.Width,
            pattern.Height,
            pattern.ViewBox,
            pattern.Unit,
            pattern.Children,
            pattern.Transform,
            pattern.OriginalColors,
            pattern.Name)
        {
            Location = location;
        }

        /// <summary>
        /// 万華鏡のSVGのパターンの内容を表す文字列を取得します。
        /// </summary>
        /// <returns>内容を表す文字列</returns>
        public override string ToString()
        {
            // A linked paint writes only a use reference and leaves out the location and the
            // pattern.
            if (Link != null)
            {
                return "<use href=\"" + Link + "\"/>";
            }

            // InvariantCulture keeps decimal points fixed, so Parse can read the text back on any
            // locale.
            return string.Format(CultureInfo.InvariantCulture, "<kaleidoscope location=\"{0}\">\"{1}\"</kaleidoscope>", Location, base.ToString());
        }
        
        /// <summary>
        /// 万華鏡のSVGのパターンの内容を表す文字列を解析します。
        /// </summary>
        /// <param name="str">解析対象の文字列</param>
        /// <returns>解析された万華鏡のパターン描画情報。解析できない場合は null</returns>
        internal new static IPaint Parse(string str)
        {
            var root = XElement.Parse(str);

            var location = SvgUnitCollectionConverter.ConvertFrom(root.Attribute("location")?.Value);
            var locationDp = new DoublePoint(location[0].Value, location[1].Value);

            // A pattern that does not parse as SvgPatternPaint gives null here, and the
            // constructor then throws on it.
            var pattern = SvgPatternPaint.Parse(root.Element("pattern").ToString()) as SvgPatternPaint;
            return new SvgKaleidoscopePaint(pattern, locationDp);
        }

        /// <summary>
        /// 万華鏡のSVGのパターンの内容を表す文字列を解析します。
        /// </summary>
        /// <param name="str">解析対象の文字列</param>
        /// <returns>解析された万華鏡のパターン。解析できない場合は null</returns>
        protected override SvgPatternPaint InnerParse(string str)
        {
            // A null result from Parse passes through as null.
            return Parse(str) as SvgKaleidoscopePaint;
        }

        /// <summary>
        /// SVG 文字列から、万華鏡のSVGのパターンの内容を作成します。
        /// </summary>
        /// <param name="content">SVG の内容</param>
        /// <param name="location">セッションビューによる<see cref="FreeFormCircle"/> の中心座標　or <see cref="FreeFormRectangle"/> の右下座標</param>
        /// <param name="name">名称</param>
        /// <returns> 万華鏡のSVG パターン描画情報</returns>
        public static SvgKaleidoscopePaint Create(string content, DoublePoint location, string name = "")
        {
            return new SvgKaleidoscopePaint(CreateFromSvg(content, name), location);
        }

        /// <summary>
        /// 万華鏡のSVGのパターンを作成します。
        /// </summary>
        /// <param name="image">PNG 画像 Base64文字列</param>
        /// <param name="location">セッションビューによる<see cref="FreeFormCircle"/> の中心座標　or <see cref="FreeFormRectangle"/> の右下座標</param>
        /// <param name="width">パターンの幅</param>
        /// <param name="height">パターンの高さ</param>
        /// <param name="name">名称</param> 
        /// <returns>万華鏡のSVGのパターン描画情報。エラーの場合はNull</returns>
        public static SvgKaleidoscopePaint Create(string image, DoublePoint location, double width, double height, string name = "")
        {
            // Wraps the PNG in an SVG of the given size; for width 10 and height 20 both svg and
            // image get width="10" height="20".
            var content = string.Format(CultureInfo.InvariantCulture, "<svg x=\"0\" y=\"0\" width=\"{0}\" height=\"{1}\" ><image width=\"{0}\" height=\"{1}\" href=\"data:image/png;base64,{2}\" /></svg>", width, height, image);
            return Create(content, location, name);
        }
    }
}
