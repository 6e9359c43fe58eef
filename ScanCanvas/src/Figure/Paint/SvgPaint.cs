/*
 * Holds an SVG paint string and turns SVG input into paint objects. The instance Parse resolves
 * the string to a ColorPaint. From picks a paint for a parsed element. The static Parse dispatches
 * a serialized paint by its leading tag and falls back to a plain color.
 */
namespace ScanCanvas.Figure.Paint {
  using System;
  using ScanCanvas.Figure.Svg.BasicShapes;
  using ScanCanvas.Figure.Svg.Color;
  using ScanCanvas.Figure.Svg.DataTypes;
  using ScanCanvas.Figure.Svg.DocumentStructure;
  using ScanCanvas.Figure.Svg.Transforms;
  using ScanCanvas.Misc;

  public class SvgPaint : IPaint {
    public string Value { get; }

    public SvgPaint(string value) {
      this.Value = value;
    }

    public static implicit operator SvgPaint(string value) {
      return new SvgPaint(value);
    }

    public override string ToString() {
      return this.Value;
    }

    /// <summary>
    /// Color always parses with the 0xFF000000 default, so an empty Value gives that color.
    /// </summary>
    public long Color => this.Parse().Color;

    public ColorPaint Parse(long defaultColor = 0xFF000000) {
      if (string.IsNullOrEmpty(this.Value)) {
        return defaultColor;
      }
      if (Rgb.IsFunction(this.Value)) {
        long color = 0;
        // If the rgb function fails to parse, the value falls through to the keyword and HTML
        // checks below.
        if (Rgb.Parse(this.Value, ref color)) {
          return color;
        }
      }
      var lower = this.Value.ToLower();
      // The none and transparent keywords are matched case-insensitively and map to 0.
      if (string.IsNullOrEmpty(lower) || lower == "none" || lower == "transparent") {
        return 0;
      }
      return ColorTranslator.FromHtml(this.Value, defaultColor, true).ToArgb();
    }

    /// <summary>
    /// The interface form passes the caller's default through, which the Color property does not.
    /// </summary>
    IPaint IPaint.Parse(long defaultColor) => this.Parse(defaultColor);

    public static IPaint From(SvgVisualElement el, string attr = "fill") {
      if (el is SvgPattern svgPattern) {
        return new SvgPatternPaint(svgPattern);
      }
      if (el is SvgGradientBase svgGrad) {
        return new SvgGradientPaint(svgGrad);
      }
      // attr chooses which element property is read; any value other than fill or stroke yields
      // null for an ordinary element.
      if (attr == "fill") {
        if (el?.ElementProperty.Fill is { } fill) {
          return fill;
        }
      }
      if (attr == "stroke") {
        if (el?.ElementProperty.Stroke is { } stroke) {
          return stroke;
        }
      }
      return null;
    }

    public static IPaint Parse(string str) {
      if (str.StartsWith("<pattern")) {
        return SvgPatternPaint.Parse(str);
      }
      if (str.StartsWith("<kaleidoscope")) {
        return SvgKaleidoscopePaint.Parse(str);
      }
      if (str.StartsWith("<linearGradient")) {
        return new SvgGradientPaint(SvgLinearGradient.Parse(str));
      }
      if (str.StartsWith("<radialGradient")) {
        return new SvgGradientPaint(SvgRadialGradient.Parse(str));
      }
      if (str.StartsWith("<image")) {
        return ImagePaint.Parse(str);
      }
      // An empty string returns null, while any other text that matches no tag is parsed as a
      // color.
      if (!string.IsNullOrEmpty(str)) {
        return new SvgPaint(str).Parse();
      }
      return null;
    }
  }
}
