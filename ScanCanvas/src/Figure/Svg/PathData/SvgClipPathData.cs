using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;

namespace ScanCanvas.Figure.Svg.PathData
{
    /// <summary>
    /// SVGのクリップパスデータです。
    /// </summary>
    public class SvgClipPathData : AbstractSvgPathData
    {
        /// <summary>
        /// 自パスの経路要素を取得設定します。
        /// </summary>
        public PathSegmentCollections Segments { get; internal set; }

        /// <summary>
        /// SVGのクリップパスデータを初期化します。
        /// </summary>
        /// <param name="segments">パスの経路要素</param>
        /// <param name="el">SVGの描画要素</param>
        public SvgClipPathData(PathSegmentCollections segments, SvgVisualElement el) : base(el)
        {
            Segments = segments;
        }

        /// <summary>
        /// クリップパスの内容を表す文字列を取得します。
        /// </summary>
        /// <returns>クリップパスの内容を表す文字列</returns>
        public override string ToString() => $@"<path d=""{Segments}"" />";
    }
}
