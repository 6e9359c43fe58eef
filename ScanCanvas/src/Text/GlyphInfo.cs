/*
 * Holds one glyph's outline parsed from SVG path data along with its advance width, and yields
 * copies shifted to the glyph's place in its owner collection; SetOwner must run before
 * GetFiguresWithSpacing.
 */
using ScanCanvas.Figure;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Geometry;
using System.Linq;

namespace ScanCanvas.Text
{
	public class GlyphInfo
	{
		private int Index;
		private GlyphCollection Owner;
		public PathSegmentCollections Figures { get; }
		public double Advance { get; }

		public GlyphInfo(string svg, double advance)
		{
			Figures = SvgParser.ParsePathDataDAttr(svg);
			Advance = advance;
		}

		public GlyphInfo SetOwner(int index, GlyphCollection owner)
		{
			Index = index;
			Owner = owner;
			return this;
		}

		public PathSegmentCollections GetFiguresWithSpacing(double spacing)
		{
			var offsetX = GetOffsetX(spacing);
			return Figures.Clone().TransformBy(Matrix.Translate(offsetX, 0));
		}

		public bool IsEmpty()
		{
			return Figures.Count == 0;
		}

		/// <summary>
		/// Position is the sum of earlier advances plus spacing for each preceding glyph. Negative
		/// spacing is clamped so a glyph never starts left of the previous one: advances 50 and 50
		/// with spacing -60 put glyph 1 at -10, which is clamped to 0.
		/// </summary>
		private double GetOffsetX(double spacing)
		{
			var x = OriginX + spacing * Index;
			if (spacing < 0 && Index != 0)
			{
				var left = Owner.Glyphs[Index - 1].GetOffsetX(spacing);
				if (x < left)
				{
					x = left;
				}
			}
			return x;
		}

		private double OriginX => Owner.Glyphs.Take(Index).Sum(g => g.Advance);
	}
}
