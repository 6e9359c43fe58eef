/*
 * Turns an SVG ellipse element into closed path geometry, with separate x and y radii.
 * ParseElement requires all four of cx, cy, rx and ry and combines inherited and own transforms;
 * the string constructor then converts each value. Parse builds the outline through
 * FreeFormCircle.CreateEllipse, adds it as one closed figure and transforms it when a matrix
 * exists. Clone uses the public numeric constructor, which applies the same radius clamping.
 */
using System;
using System.Xml.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.FreeFormShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgEllipse : SvgVisualElement
  {
    public double CircleX { get; private set; }

    public double CircleY { get; private set; }

    public double CircleRX { get; private set; }

    public double CircleRY { get; private set; }

    public SvgEllipse(
      string cx,
      string cy,
      string rx,
      string ry,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.CircleX = SvgUnitConverter.ConvertFrom(cx).Value;
      this.CircleY = SvgUnitConverter.ConvertFrom(cy).Value;
      this.CircleRX = SvgUnitConverter.ConvertFrom(rx).Value;
      this.CircleRY = SvgUnitConverter.ConvertFrom(ry).Value;
      // Each radius is clamped on its own: any value not above zero, including NaN, becomes 1.0.
      // For example, rx="0" with ry="3" gives radii 1 and 3.
      if (this.CircleRX <= 0.0)
        this.CircleRX = 1.0;
      if (this.CircleRY > 0.0)
        return;
      this.CircleRY = 1.0;
    }

    public SvgEllipse(
      double cx,
      double cy,
      double rx,
      double ry,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.CircleX = cx;
      this.CircleY = cy;
      this.CircleRX = rx;
      this.CircleRY = ry;
      // Same clamping as the string constructor, so numeric callers cannot create a zero or
      // negative radius either.
      if (this.CircleRX <= 0.0)
        this.CircleRX = 1.0;
      if (this.CircleRY > 0.0)
        return;
      this.CircleRY = 1.0;
    }

    public override ISvgPathData Parse()
    {
      return new SvgPathData(SvgEllipse.Parse(this.CircleX, this.CircleY, this.CircleRX, this.CircleRY, this.Transforms?.Matrix), this);
    }

    /// <summary>
    /// Static form usable without an element. A null matrix leaves the figure in its original
    /// coordinates.
    /// </summary>
    public static PathSegmentCollections Parse(
      double cx,
      double cy,
      double rx,
      double ry,
      Matrix<double> m)
    {
      PathSegmentCollections segmentCollections = new PathSegmentCollections();
      segmentCollections.Figures.Add(new PathSegmentCollection(FreeFormCircle.CreateEllipse(cx, cy, rx, ry), true));
      if (m != null)
        segmentCollections.TransformBy(m);
      return segmentCollections;
    }

    public override SvgVisualElement Clone()
    {
      return new SvgEllipse(this.CircleX, this.CircleY, this.CircleRX, this.CircleRY, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgEllipse ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      string cx = element.Attribute("cx")?.Value;
      string cy = element.Attribute("cy")?.Value;
      string rx = element.Attribute("rx")?.Value;
      string ry = element.Attribute("ry")?.Value;
      // Unlike the circle, a missing centre coordinate also rejects the element, so an ellipse
      // without cx returns null.
      if (cx == null || cy == null || (rx == null || ry == null))
        return null;
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      elTransform.AddToFirst(transforms);
      return new SvgEllipse(cx, cy, rx, ry, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
