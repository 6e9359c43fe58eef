/*
 * Turns the points list of an SVG polyline into one open figure. The string is kept as given and
 * converted only on Parse. There, CreateCollection splits the parsed numbers into x,y pairs,
 * PathSegmentCollection.FromPolygon2D builds the segments with the closed flag false, and the
 * transform matrix is applied when present.
 */
using System.Linq;
using System.Xml.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Geometry;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgPolyline : SvgVisualElement
  {
    public string Points { get; }

    public SvgPolyline(
      string points,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.Points = points;
    }

    public override ISvgPathData Parse()
    {
      return new SvgPathData(SvgPolyline.Parse(this.Points, this.Transforms?.Matrix), this);
    }

    public static PathSegmentCollections Parse(string points, Matrix<double> m)
    {
      PathSegmentCollections segmentCollections = new PathSegmentCollections();
      segmentCollections.Figures.Add(PathSegmentCollection.FromPolygon2D(SvgPolyline.CreateCollection(points), false));
      if (m != null)
        segmentCollections.TransformBy(m);
      return segmentCollections;
    }

    internal static Polygon2D CreateCollection(string points)
    {
      SvgUnitCollection source = SvgUnitCollectionConverter.ConvertFrom(points);
      // Values at even positions become x and those at odd positions become y, and Zip stops at
      // the shorter sequence. For example, five values 0, 0, 10, 5, 3 give the points (0,0) and
      // (10,5), and the trailing 3 is dropped.
      return new Polygon2D(source.Where((p, i) => i % 2 == 0).Zip(source.Where((p, i) => i % 2 == 1), (x, y) => new Point2D(x.Value, y.Value)));
    }

    public override SvgVisualElement Clone()
    {
      return new SvgPolyline(this.Points, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgPolyline ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      string points = element.Attribute("points")?.Value;
      // Only a missing points attribute rejects the element. An empty string is passed on to the
      // converter.
      if (points == null)
        return null;
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      elTransform.AddToFirst(transforms);
      return new SvgPolyline(points, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
