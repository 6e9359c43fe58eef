/*
 * Holds an SVG viewBox rectangle parsed from text, derives a scale factor against the document's
 * width and height, and converts to a Rect.
 */
using System;
using System.Globalization;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Svg.DataTypes
{
  public class SvgViewBox
  {
    public double MinX { get; }
    public double MinY { get; }
    public double Width { get; }
    public double Height { get; }

    public SvgViewBox(double minX, double minY, double width, double height)
    {
      MinX = minX;
      MinY = minY;
      Width = width;
      Height = height;
    }

    public static SvgViewBox? Parse(string? value)
    {
      if (value == null)
        return null;
      // Separators are commas and spaces; anything other than exactly four tokens returns null,
      // while a non-numeric token makes double.Parse throw.
      string[] strs = value.Split(new char[2] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (strs.Length != 4)
        return null;
      return new SvgViewBox(
          double.Parse(strs[0], NumberStyles.Float, CultureInfo.InvariantCulture),
          double.Parse(strs[1], NumberStyles.Float, CultureInfo.InvariantCulture),
          double.Parse(strs[2], NumberStyles.Float, CultureInfo.InvariantCulture),
          double.Parse(strs[3], NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Returns the larger of the two axis ratios, e.g. a 100 by 50 box with width and height "200"
    /// gives max(2, 4) = 4. Sizes with a unit suffix such as "200px" fail to parse, and any
    /// non-positive size yields 0.
    /// </summary>
    public double CalcScale(string? svgWidth, string? svgHeight)
    {
      if (Width <= 0 || Height <= 0)
        return 0;
      if (svgWidth == null || svgHeight == null)
        return 0;
      if (!double.TryParse(svgWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out double w))
        return 0;
      if (!double.TryParse(svgHeight, NumberStyles.Float, CultureInfo.InvariantCulture, out double h))
        return 0;
      if (w <= 0 || h <= 0)
        return 0;
      return Math.Max(w / Width, h / Height);
    }

    public static implicit operator Rect?(SvgViewBox? box)
    {
      if (box != null)
        return new Rect(box.MinX, box.MinY, box.Width, box.Height);
      return null;
    }
  }
}
