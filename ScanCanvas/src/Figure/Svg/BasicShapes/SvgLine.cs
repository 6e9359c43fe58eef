/*
 * Turns an SVG line element into path data. ParseElement reads the four endpoint attributes and
 * the element's own transform, puts the inherited transforms ahead of that transform, and builds
 * the element with its merged style. Parse then hands the stored endpoints and the combined matrix
 * to the static Parse, which wraps one Line segment in a single figure. Clone copies the stored
 * numbers through the numeric constructor, so the attribute text is not converted again.
 */
using System;
using System.Xml.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  /// <summary>
  /// Straight line element; coordinates are kept as given, with no positivity check.
  /// </summary>
  public sealed class SvgLine : SvgVisualElement
  {
    public double LineX1 { get; private set; }

    public double LineY1 { get; private set; }

    public double LineX2 { get; private set; }

    public double LineY2 { get; private set; }

    /// <summary>
    /// Converts each coordinate text with the unit converter and keeps its Value. Unlike circle and
    /// ellipse there is no fallback here, so a zero-length line is kept as it is.
    /// </summary>
    public SvgLine(
      string x1,
      string y1,
      string x2,
      string y2,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.LineX1 = SvgUnitConverter.ConvertFrom(x1).Value;
      this.LineY1 = SvgUnitConverter.ConvertFrom(y1).Value;
      this.LineX2 = SvgUnitConverter.ConvertFrom(x2).Value;
      this.LineY2 = SvgUnitConverter.ConvertFrom(y2).Value;
    }

    public SvgLine(
      double x1,
      double y1,
      double x2,
      double y2,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.LineX1 = x1;
      this.LineY1 = y1;
      this.LineX2 = x2;
      this.LineY2 = y2;
    }

    public override ISvgPathData Parse()
    {
      // A null transform collection gives a null matrix, which the static Parse treats as no
      // transform.
      return new SvgPathData(SvgLine.Parse(this.LineX1, this.LineY1, this.LineX2, this.LineY2, this.Transforms?.Matrix), this);
    }

    /// <summary>
    /// Produces one open figure holding a single segment from (x1,y1) to (x2,y2).
    /// </summary>
    internal static PathSegmentCollections Parse(
      double x1,
      double y1,
      double x2,
      double y2,
      Matrix<double> m)
    {
      PathSegmentCollections segmentCollections = new PathSegmentCollections();
      segmentCollections.Figures.Add(new PathSegmentCollection());
      // Figures[0] is the figure just added, because the collection starts empty.
      segmentCollections.Figures[0].Add(new Line(x1, y1, x2, y2));
      // With no matrix the segment stays in its local coordinates.
      if (m != null)
        segmentCollections.TransformBy(m);
      return segmentCollections;
    }

    public override SvgVisualElement Clone()
    {
      return new SvgLine(this.LineX1, this.LineY1, this.LineX2, this.LineY2, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgLine ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      // Missing endpoint coordinates default to zero.
      string x1 = element.Attribute("x1")?.Value ?? "0";
      string y1 = element.Attribute("y1")?.Value ?? "0";
      string x2 = element.Attribute("x2")?.Value ?? "0";
      string y2 = element.Attribute("y2")?.Value ?? "0";
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      // Parent transforms come before the element's own transform attribute.
      elTransform.AddToFirst(transforms);
      // This method has no null return, so a line with all four attributes missing becomes a
      // zero-length line at the origin, e.g. (0,0) to (0,0).
      return new SvgLine(x1, y1, x2, y2, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
