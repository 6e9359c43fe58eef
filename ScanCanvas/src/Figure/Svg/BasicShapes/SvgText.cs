/*
 * Represents an SVG text element and converts it into a text path. ParseElement reads the
 * position, font and xml:space attributes, and returns null when the import configuration refuses
 * the font family or the text is empty. It also combines the inherited transforms with the
 * element's own. Parse normalizes whitespace and breaks the transform matrix into angle,
 * translation and scale on an SvgTextPath, keeping the full matrix as well. Clone copies every
 * value and clones the transforms and properties.
 */
namespace ScanCanvas.Figure.Svg.BasicShapes {
  using ScanCanvas.Text;
  using global::System.Xml.Linq;
  using ScanCanvas.Figure.Svg.DataTypes;
  using ScanCanvas.Figure.Svg.DocumentStructure;
  using ScanCanvas.Figure.Svg.PathData;
  using ScanCanvas.Figure.Svg.Transforms;
  using System;
  using System.Text.RegularExpressions;
  using MathNet.Numerics.LinearAlgebra;

  public class SvgText : SvgVisualElement {
    public double X { get; }
    public double Y { get; }
    public string Text { get; }
    public string FontFamily { get; }
    public double FontSize { get; }
    public WinFontWeight FontWeight { get; }
    public XmlSpace Space { get; }
    /// <summary>
    /// Preserve comes only from an xml:space value equal to preserve in any letter case; an absent
    /// or other value gives None.
    /// </summary>
    public enum XmlSpace {
      None,
      Preserve
    }

    /// <summary>
    /// Each coordinate and the size go through SvgUnitConverter, and the weight through
    /// SvgFontWeight, before chaining to the numeric constructor.
    /// </summary>
    public SvgText(string x, string y,
      string text, string fontFamily, string fontSize,
      string fontWeight, XmlSpace space,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : this(SvgUnitConverter.ConvertFrom(x).Value,
          SvgUnitConverter.ConvertFrom(y).Value,
        text, fontFamily, SvgUnitConverter.ConvertFrom(fontSize).Value,
        SvgFontWeight.Convert(fontWeight), space, transforms, el) {
    }

    public SvgText(double x, double y, string text,
      string fontFamily, double fontSize,
      WinFontWeight fontWeight, XmlSpace space,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms) {
      this.X = x;
      this.Y = y;
      this.Text = text;
      this.FontFamily = fontFamily;
      this.FontSize = fontSize;
      this.FontWeight = fontWeight;
      this.Space = space;
    }

    public override SvgVisualElement Clone() {
      return new SvgText(this.X, this.Y,
        this.Text, this.FontFamily, this.FontSize,
        this.FontWeight, this.Space,
        this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    /// <summary>
    /// Line breaks always become spaces, so even Preserve yields one line. Replacing \r\n first
    /// makes a Windows break one space, not two. For "a\n\n  b", Preserve gives "a" followed by
    /// four spaces and "b", while None collapses every whitespace run to give "a b".
    /// </summary>
    public static string ConvertSpace(string text, XmlSpace space) {
      text = text.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
      if (space == XmlSpace.None) {
        text = Regex.Replace(text, @"\s+", " ");
      }
      return text;
    }

    public override ISvgPathData Parse() {
      // The font family is checked again here, so a refused font yields no path data.
      if (!Global.SvgImportConfig.CanCreateTextObject(this.FontFamily)) {
        return null;
      }
      SvgTextPath textPath = new SvgTextPath(ConvertSpace(this.Text, this.Space), this.FontFamily,
          WinFontStyles.Normal, this.FontWeight,
          this.FontSize, 0, ScanCanvas.Geometry.UnitConverter.Unit.sc);
      textPath.X = this.X;
      textPath.Y = this.Y;
      // Rotation, translation and scale are set only when a matrix exists; otherwise only X and Y
      // are set.
      if (this.Transforms?.Matrix is { } matrix) {
        textPath.Matrix = matrix;
        // Multiplying by the column (1,0,0) picks the matrix's first column, which is the image of
        // the x direction without translation. Its atan2 gives the rotation: a 90 degree rotation
        // maps it to (0,1,0), so the angle is 90.
        var p0 = matrix.Multiply(Matrix<double>.Build.Dense(3, 1, new double[] { 1, 0, 0 }));
        var angle = Math.Atan2(p0[1, 0], p0[0, 0]);
        textPath.Angle = MathNet.Spatial.Units.Angle.FromRadians(angle).Degrees;
        var x = new ScanCanvas.Geometry.Matrix(matrix);
        textPath.TranslateX = x.OffsetX;
        textPath.TranslateY = x.OffsetY;
        var p1 = matrix.Multiply(Matrix<double>.Build.Dense(3, 1, new double[] { 1, 0, 0 }));
        // The length of the first column is the horizontal scale, so scale(2,3) gives ScaleX 2.
        textPath.ScaleX = Math.Sqrt(Math.Pow(p1[1, 0], 2) + Math.Pow(p1[0, 0], 2));
        var p2 = matrix.Multiply(Matrix<double>.Build.Dense(3, 1, new double[] { 0, 1, 0 }));
        // The length of the second column is the vertical scale, so scale(2,3) gives ScaleY 3.
        textPath.ScaleY = Math.Sqrt(Math.Pow(p2[1, 0], 2) + Math.Pow(p2[0, 0], 2));
      }
      return new SvgTextData(textPath, this);
    }

    /// <summary>
    /// Returns "" for an absent attribute so callers never receive null.
    /// </summary>
    private static string GetAttributeString(XElement element, string attributeName) {
      var s = element.Attribute(XName.Get(attributeName))?.Value;
      if (s is null) {
        return "";
      } else {
        return s;
      }
    }

    public static SvgText ParseElement(
     XElement element,
     SvgElementProperty elementProperty,
     SvgTransformCollection transforms,
     SvgDefinitionList defs) {

      // The font check runs before any other attribute is read, so refused elements return early.
      if (!CanCreateTextObject(element)) {
        return null;
      }
      var x = element.Attribute("x")?.Value;
      var y = element.Attribute("y")?.Value;
      // XElement.Value joins the text of all descendants, so the content of nested child elements
      // is included.
      var text = element.Value;
      if (string.IsNullOrEmpty(text)) {
        return null;
      }
      var fontFamily = GetAttributeString(element, "font-family");
      var fontSize = GetAttributeString(element, "font-size");
      var fontWeight = GetAttributeString(element, "font-weight");
      var space = element.Attribute(XNamespace.Xml + "space")?.Value?.ToLower() == "preserve" ?
        XmlSpace.Preserve : XmlSpace.None;
      var transformsString = element.Attribute("transform")?.Value;
      var elTransform = SvgTransformConverter.ConvertFrom(transformsString);
      // Inherited transforms are combined with the element's own through AddToFirst before
      // construction.
      elTransform.AddToFirst(transforms);
      return new SvgText(x, y, text, fontFamily, fontSize, fontWeight, space, elTransform,
        elementProperty.Apply(element, defs));
    }

    private static bool CanCreateTextObject(XElement element) {
      var fontFamily = GetAttributeString(element, "font-family");
      return Global.SvgImportConfig.CanCreateTextObject(fontFamily);
    }
  }
}
