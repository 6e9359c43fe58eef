/*
 * Describes an SVG pattern tile: a container of child elements plus its origin, size, viewBox and
 * the unit system for those values. It inherits Parse from SvgContainer, so parsing yields the
 * children's path data while the tile geometry stays in properties for whoever paints with the
 * pattern. ParseElement uses the transforms and element properties exactly as passed, with no
 * transform attribute or definition lookup of its own, and TagList starts empty.
 */
using System;
using System.Xml.Linq;
using ScanCanvas.Structures;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgPattern : SvgContainer
  {
    public double X { get; private set; }

    public double Y { get; private set; }

    public double Width { get; private set; }

    public double Height { get; private set; }

    public Rect ViewBox { get; private set; }

    public SvgPaintUnit Unit { get; private set; }

    public SvgPattern(
      string x,
      string y,
      string width,
      string height,
      SvgPaintUnit unit,
      string viewbox,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(transforms, el)
    {
      this.X = SvgUnitConverter.ConvertFrom(x).Value;
      this.Y = SvgUnitConverter.ConvertFrom(y).Value;
      this.Width = SvgUnitConverter.ConvertFrom(width).Value;
      this.Height = SvgUnitConverter.ConvertFrom(height).Value;
      // The viewBox text is parsed by SvgViewBox and then turned into a Rect by an explicit cast.
      this.ViewBox = (Rect) SvgViewBox.Parse(viewbox);
      this.Unit = unit;
    }

    public SvgPattern(
      double x,
      double y,
      double width,
      double height,
      SvgPaintUnit unit,
      Rect viewBox,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(transforms, el)
    {
      this.X = x;
      this.Y = y;
      this.Width = width;
      this.Height = height;
      this.ViewBox = viewBox;
      this.Unit = unit;
    }

    public override SvgVisualElement Clone()
    {
      // The viewBox is cloned along with the transforms and properties rather than passed as the
      // same instance.
      return new SvgPattern(this.X, this.Y, this.Width, this.Height, this.Unit, this.ViewBox.Clone(), this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgPattern ParseElement(
      XElement element,
      SvgTransformCollection transforms,
      SvgElementProperty el)
    {
      string x = element.Attribute("x")?.Value;
      string y = element.Attribute("y")?.Value;
      string width = element.Attribute("width")?.Value;
      string height = element.Attribute("height")?.Value;
      // Trim runs only when the attribute exists. A missing viewBox passes null to the
      // constructor.
      string viewBox = element.Attribute("viewBox")?.Value.Trim();
      // A missing patternUnits attribute falls through ?? to the enum's default value. A present
      // value goes to ToEnum, with objectBoundingBox as its fallback argument.
      SvgPaintUnit unit = element.Attribute("patternUnits")?.Value?.ToEnum<SvgPaintUnit>(SvgPaintUnit.objectBoundingBox) ?? default (SvgPaintUnit);
      return new SvgPattern(x, y, width, height, unit, viewBox, transforms, el);
    }
  }
}
