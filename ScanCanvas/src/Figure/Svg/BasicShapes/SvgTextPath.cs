/*
 * Extends TextPath with the position, rotation, translation and matrix that SvgText.Parse derives
 * from an SVG transform. It passes fixed values for the remaining base constructor arguments.
 */
namespace ScanCanvas.Figure.Svg.BasicShapes {
  using static ScanCanvas.Geometry.UnitConverter;
  using ScanCanvas.Text;
  using global::System.Xml.Linq;
  using ScanCanvas.Figure.Svg.DataTypes;
  using ScanCanvas.Figure.Svg.DocumentStructure;
  using ScanCanvas.Figure.Svg.PathData;
  using ScanCanvas.Figure.Svg.Transforms;
  using System;
  using MathNet.Numerics.LinearAlgebra;

  public class SvgTextPath : TextPath {
    public double X { get; set; }
    public double Y { get; set; }
    public double Angle { get; set; }
    public double TranslateX { get; set; }
    public double TranslateY { get; set; }
    public Matrix<double> Matrix { get; set; }

    public SvgTextPath(string text, string fontName,
      WinFontStyles? fontStyle, WinFontWeight? fontWeight,
      double fontSize, double letterSpacing,
      Unit letterSpacingUnit)
      : base(text, fontName, fontStyle, fontWeight, fontSize,
        letterSpacing, letterSpacingUnit, "", 0UL, -1, 1, 1, "") {
    }

    /// <summary>
    /// Copies the base fields first, then the SVG fields only when the target is also an
    /// SvgTextPath. The Matrix reference is shared rather than copied, so a change made through one
    /// instance shows in both.
    /// </summary>
    public override void CopyTo(TextPath other) {
      base.CopyTo(other);
      if (other is SvgTextPath) {
        (other as SvgTextPath).X = this.X;
        (other as SvgTextPath).Y = this.Y;
        (other as SvgTextPath).Angle = this.Angle;
        (other as SvgTextPath).ScaleX = this.ScaleX;
        (other as SvgTextPath).ScaleY = this.ScaleY;
        (other as SvgTextPath).TranslateX = this.TranslateX;
        (other as SvgTextPath).TranslateY = this.TranslateY;
        (other as SvgTextPath).Matrix = this.Matrix;
      }
    }
  }
}
