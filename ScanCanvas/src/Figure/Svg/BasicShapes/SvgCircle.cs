/*
 * Turns an SVG circle element into closed path geometry. ParseElement reads the cx, cy and r
 * attribute strings, combines the inherited transforms with the element's own, and builds an
 * instance whose constructor converts the strings to numbers. Parse then asks FreeFormCircle for
 * the outline, wraps it as one closed figure and applies the transform matrix if one exists. Clone
 * goes through the private numeric constructor, so the copy skips unit conversion but keeps the
 * same radius rule.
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
  public sealed class SvgCircle : SvgVisualElement
  {
    public double CircleX { get; private set; }

    public double CircleY { get; private set; }

    public double CircleR { get; private set; }

    public SvgCircle(
      string cx,
      string cy,
      string r,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.CircleX = SvgUnitConverter.ConvertFrom(cx).Value;
      this.CircleY = SvgUnitConverter.ConvertFrom(cy).Value;
      this.CircleR = SvgUnitConverter.ConvertFrom(r).Value;
      // A radius that is zero, negative or NaN fails this test and becomes 1.0. For example, r="0"
      // and r="-4" both produce a circle of radius 1.
      if (this.CircleR > 0.0)
        return;
      this.CircleR = 1.0;
    }

    private SvgCircle(
      double cx,
      double cy,
      double r,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.CircleX = cx;
      this.CircleY = cy;
      this.CircleR = r;
      // Same fallback as the string constructor, so a cloned circle always keeps a positive
      // radius.
      if (this.CircleR > 0.0)
        return;
      this.CircleR = 1.0;
    }

    public override ISvgPathData Parse()
    {
      return new SvgPathData(SvgCircle.Parse(this.CircleX, this.CircleY, this.CircleR, this.Transforms?.Matrix), this);
    }

    /// <summary>
    /// This can be called without an instance. With a null matrix, the figure keeps its
    /// untransformed coordinates.
    /// </summary>
    public static PathSegmentCollections Parse(
      double cx,
      double cy,
      double r,
      Matrix<double> m)
    {
      PathSegmentCollections segmentCollections = new PathSegmentCollections();
      segmentCollections.Figures.Add(new PathSegmentCollection(FreeFormCircle.Create(cx, cy, r), true));
      if (m != null)
        segmentCollections.TransformBy(m);
      return segmentCollections;
    }

    public override SvgVisualElement Clone()
    {
      return new SvgCircle(this.CircleX, this.CircleY, this.CircleR, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgCircle ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      string cx = element.Attribute("cx")?.Value;
      string cy = element.Attribute("cy")?.Value;
      string r = element.Attribute("r")?.Value;
      // Only a missing r rejects the element. A missing cx or cy is still handed to the unit
      // converter as null.
      if (r == null)
        return null;
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      elTransform.AddToFirst(transforms);
      return new SvgCircle(cx, cy, r, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
