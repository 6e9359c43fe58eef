/*
 * Turns a list of parsed glyphs into text geometry, either laid out straight at a point or bent
 * along a path. On construction each glyph is given its index and owner, so it can offset itself
 * by the advances of the glyphs before it. Figures and FiguresWithoutSpacing build fresh
 * translated copies on every read, and the layout methods then transform those copies in place.
 * Both layout methods can merge overlapping outlines before flattening everything into one
 * PathSegmentCollections.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;

namespace ScanCanvas.Text
{
	public class GlyphCollection
	{
		public double BaseLine { get; }
		public TextPath TextPath { get; }

		public IList<GlyphInfo> Glyphs { get; }

		/// <summary>
		/// A new list of cloned figures is built on every read, so transforming the result never
		/// alters the glyphs themselves.
		/// </summary>
		public IList<PathSegmentCollections> Figures =>
			Glyphs.Select(g => g.GetFiguresWithSpacing(TextPath.LetterSpacing)).ToList();

		public IList<PathSegmentCollections> FiguresWithoutSpacing =>
			Glyphs.Select(g => g.GetFiguresWithSpacing(0)).ToList();

		public GlyphCollection(IEnumerable<GlyphInfo> glyphs, double baseLine, TextPath textPath)
		{
			Glyphs = glyphs.Select((g, i) => g.SetOwner(i, this)).ToList();
			BaseLine = baseLine;
			TextPath = textPath;
		}

		public PathSegmentCollections AdjustGeometryPosition(double x, double y, bool excludeOverlap = false, GeometryPosition position = GeometryPosition.Top)
		{
			var figures = Figures;

			var textBounds = figures.Select(g => g.Bounds).Union();

			var left = textBounds.Left - x;
			var top = textBounds.Top - y;

			switch (position)
			{
				case GeometryPosition.Baseline:
					top += BaseLine;
					break;
				case GeometryPosition.Bottom:
					top += textBounds.Height;
					break;
				case GeometryPosition.Center:
					top += textBounds.Height / 2;
					break;
				case GeometryPosition.Top:
					break;
			}

			foreach (var f in figures)
			{
				f.TransformBy(Matrix.Translate(-left, -top));
			}

			if (excludeOverlap)
			{
				figures = ExcludeGeometry(figures);
			}
			return new PathSegmentCollections(figures.SelectMany(f => f.Figures));
		}

		public PathSegmentCollections FitGeometryOnPath(bool excludeOverlap = false)
		{
			// Negating both scales keeps ScaleY positive for the vertical alignment below, and the
			// change is written back into TextPath.
			if (TextPath.ScaleY < 0)
			{
				TextPath.ScaleX = -TextPath.ScaleX;
				TextPath.ScaleY = -TextPath.ScaleY;
			}

			// 設定されたスタート位置
			var origin = TextPath.FittingInfo.Origin;
			var distribute = TextPath.FittingInfo.XPosition == AlignPosition.Distribute;
			// 均等配置の場合は文字間は0として扱う
			var figures = distribute ? FiguresWithoutSpacing : Figures;

			// ジオメトリ（パス文字列）のグループの境界
			var bounds = figures.Select(g => g.Bounds).Union();

			// For each glyph: move the text's left edge to 0, scale, and align horizontally. Then
			// take the path point and tangent at the glyph's bottom-center x and align vertically.
			// Finally move that bottom-center onto the point and rotate about it.
			foreach (var f in figures)
			{
				// ジオメトリの左上を原点に移動
				f.TransformBy(Matrix.Translate(-bounds.Left, 0));
				// ジオメトリのサイズを調整
				f.TransformBy(Matrix.Scale(TextPath.ScaleX, TextPath.ScaleY));

				// ジオメトリのXを揃える
				switch (TextPath.FittingInfo.XPosition)
				{
					case AlignPosition.Right:
						f.TransformBy(Matrix.Translate(-bounds.Width * TextPath.ScaleX, 0));
						break;
					case AlignPosition.Center:
						f.TransformBy(Matrix.Translate(-bounds.Width * TextPath.ScaleX / 2, 0));
						break;

					case AlignPosition.Left:
						// 移動なし
						break;

					case AlignPosition.Distribute:
						// さらに、後で均等配置する
						break;
				}

				var glyphBounds = f.GetBounds();

				// パス上に配置された状態のポイントと角度を取得
				var backword = TextPath.FittingInfo.Direction == FittingDirection.Backward;
				var x = glyphBounds.BottomCenter.X;

				// Backward fitting negates the offset so glyphs advance against the path
				// direction, and the rotation below adds 180 degrees so they face the other way.
				var result = TextPath.FittingInfo.GetPointAndAngle(origin, backword ? -x : x);

				if (distribute)
				{
					// 均等配置の場合は均等幅計算して取得しなおす
					double spacing = TextPath.FittingInfo.GetSpacingForDistribute(origin, figures.Count, bounds.Width * TextPath.ScaleX) * figures.IndexOf(f) + x;
					result = TextPath.FittingInfo.GetPointAndAngle(origin, backword ? -spacing : spacing);
				}

				var angle = result.Item2;
				// パス上に文字列のベースラインが来るように調整
				double y = result.Item1.Y;
				// Baseline has no case because the glyphs' own zero line is moved straight onto
				// the path point.
				switch (TextPath.FittingInfo.YPosition)
				{
					case GeometryPosition.Top:
						f.TransformBy(Matrix.Translate(0, -bounds.Top * TextPath.ScaleY));
						break;
					case GeometryPosition.Center:
						f.TransformBy(Matrix.Translate(0, -bounds.CenterY * TextPath.ScaleY));
						break;
					case GeometryPosition.Bottom:
						f.TransformBy(Matrix.Translate(0, -bounds.Bottom * TextPath.ScaleY));
						break;
				}

				f.TransformBy(Matrix.Translate(result.Item1.X - x, y));
				f.TransformBy(Matrix.Rotate(backword ? angle + Angle.FromDegrees(180) : angle, result.Item1.X, result.Item1.Y));
			}

			if (excludeOverlap)
			{
				figures = ExcludeGeometry(figures);
			}
			return new PathSegmentCollections(figures.SelectMany(f => f.Figures));
		}

		/// <summary>
		/// Converts each glyph's figures to a Skia path, removes overlaps across them, and converts
		/// each resulting path back to figures.
		/// </summary>
		private IList<PathSegmentCollections> ExcludeGeometry(IList<PathSegmentCollections> figures)
		{
			return SKPathOperator.RemoveOverlap(
				figures.Select(SKPaths.FromGlyphFigure)
			).Select(path => path.ToFigure()).ToList();
		}
	}
}
