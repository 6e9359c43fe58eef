using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas.Canvas
{
	/// <summary>
	/// SVG形式へ変換したテキスト情報
	/// </summary>
	public struct SVGText
	{
		/// <summary>
		/// パスジオメトリ一覧
		/// </summary>
		public GlyphCollection Glyphs;

		/// <summary>
		/// 描画時の原点
		/// </summary>
		public DoublePoint Origin;

		/// <summary>
		/// フォント名
		/// </summary>
        public string FontName;

        /// <summary>
        /// 表示パスジオメトリ一覧を取得する
        /// </summary>
        /// <param name="excludeOverlap">図形の重なっている部分を出力しない場合はfalse、図形の重なっている部分を出力する場合はtrueを指定</param>
		public PathSegmentCollections GetFigure(bool excludeOverlap = false)
		{
			// Returns null when Glyphs is null. Glyph paths are moved so Origin is at their top.
			return Glyphs?.AdjustGeometryPosition(Origin.X, Origin.Y, excludeOverlap, GeometryPosition.Top);
		} 
	}
}
