/*
 * Converts WPF drawing objects (matrices, pens, brushes, rectangles and geometries) into their
 * PdfSharp equivalents for PDF export. Transparent or missing strokes and fills become null so
 * that callers can skip them. Geometries are converted through SVG path data into figures of lines
 * and Béziers, and a fill rule is copied when the geometry has one.
 */
using PdfSharp.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// WPFの描画要素をPDF用の描画要素に変換する拡張メソッド
	/// </summary>
	internal static class XGraphicExtension
	{
		/// <summary>
		/// 行列を変換する
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static XMatrix ToXMatrix(this Matrix matrix)
		{
			// Both matrix types use the same six affine components in the same order.
			return new XMatrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY);
		}

		/// <summary>
		/// シェイプの線からペンを作成する
		/// 線が無い、または透明の場合はnull
		/// </summary>
		/// <param name="shape"></param>
		/// <returns></returns>
		public static XPen ToXPen(this Shape shape)
		{
			var color = shape.Stroke?.ToXColor();
			// A missing stroke and a stroke with alpha 0 both give null, which callers read as "no
			// outline".
			if (!color.HasValue || color.Value.A == 0d)
			{
				return null;
			}

			var pen = new XPen(color.Value, shape.StrokeThickness);
			if (shape.StrokeDashArray != null && shape.StrokeDashArray.Count > 0)
			{
				// Dash lengths are copied as they are, in multiples of the stroke thickness.
				pen.DashPattern = shape.StrokeDashArray.ToArray();
			}
			return pen;
		}

		/// <summary>
		/// ペンを変換する
		/// 色が無い、または透明の場合はnull
		/// </summary>
		/// <param name="pen"></param>
		/// <returns></returns>
		public static XPen ToXPen(this Pen pen)
		{
			var color = pen?.Brush?.ToXColor();
			if (!color.HasValue || color.Value.A == 0d)
			{
				return null;
			}

			return new XPen(color.Value, pen.Thickness);
		}

		/// <summary>
		/// 単色ブラシの色を変換する
		/// </summary>
		/// <param name="brush"></param>
		/// <returns></returns>
		public static XColor ToXColor(this Brush brush)
		{
			// Only a SolidColorBrush is expected; the colour is copied channel by channel,
			// including alpha.
			var color = (brush as SolidColorBrush).Color;
			return XColor.FromArgb(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// ブラシを変換する
		/// 透明の場合はnull
		/// </summary>
		/// <param name="brush"></param>
		/// <returns></returns>
		public static XBrush ToXBrush(this Brush brush)
		{
			var color = brush.ToXColor();
			// A fully transparent fill yields null, so callers can skip it.
			if (color.A == 0d)
			{
				return null;
			}

			return new XSolidBrush(color);
		}

		/// <summary>
		/// 四角形の領域を取得する
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		public static XRect ToXRect(this Rectangle rect)
		{
			// The rectangle sits at the origin; callers translate to place it.
			return new XRect(0d, 0d, rect.Width, rect.Height);
		}

		/// <summary>
		/// 座標を変換する
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public static XPoint ToXPoint(this ScanCanvas.Structures.DoublePoint point)
		{
			return new XPoint(point.X, point.Y);
		}

		/// <summary>
		/// ジオメトリをパスに変換する
		/// </summary>
		/// <param name="geo"></param>
		/// <returns></returns>
		public static XGraphicsPath ToXPath(this Geometry geo)
		{
			var xPath = new XGraphicsPath();
			// The geometry is written out as SVG path data and parsed back, so every figure
			// arrives as lines and Bézier curves.
			foreach (ScanCanvas.Figure.PathSegmentCollection figure in ScanCanvas.Figure.Svg.SvgParser.ParsePathDataDAttr(ScanCanvas.Util.ToSVG(geo)).Figures)
			{
				xPath.StartFigure();
				foreach (ScanCanvas.Figure.IFreeFormSegment segment in figure.Items)
				{
					// Segment types other than Line and Bezier add nothing to the path.
					if (segment is ScanCanvas.Figure.Line line)
					{
						xPath.AddLine(line.StartPoint.ToXPoint(), line.EndPoint.ToXPoint());
					}
					else if (segment is ScanCanvas.Figure.Bezier bezier)
					{
						xPath.AddBezier(bezier.StartPoint.ToXPoint(), bezier.ControlPoint1.ToXPoint(), bezier.ControlPoint2.ToXPoint(), bezier.EndPoint.ToXPoint());
					}
				}

				if (figure.Closed)
				{
					xPath.CloseFigure();
				}
			}

			//塗りのルールを持つジオメトリのみ反映する
			var fillRuleProperty = geo.GetType().GetProperty("FillRule", BindingFlags.Instance | BindingFlags.Public);
			if (fillRuleProperty != null)
			{
				// Found by reflection because only some geometry types have FillRule; the enums
				// match by value, so EvenOdd becomes Alternate and Nonzero becomes Winding.
				xPath.FillMode = (XFillMode)(FillRule)fillRuleProperty.GetValue(geo);
			}
			return xPath;
		}
	}
}
