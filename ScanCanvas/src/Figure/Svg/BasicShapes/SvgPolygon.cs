/*
 * Builds a closed outline from an SVG polygon element. ParseElement keeps the raw points text
 * together with the combined transforms and merged style. Parse later turns that text into points
 * through the polyline helper, closes the figure and applies the matrix when there is one.
 */
using System.Xml.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  /// <summary>
  /// Polygon element, i.e. a point list closed back to its first point.
  /// </summary>
  public sealed class SvgPolygon : SvgVisualElement
  {
    public string Points { get; }

    public SvgPolygon(
      string points,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.Points = points;
    }

    public override ISvgPathData Parse()
    {
      // A null transform collection passes a null matrix, which leaves the points in local
      // coordinates.
      return new SvgPathData(SvgPolygon.Parse(this.Points, this.Transforms?.Matrix), this);
    }

    public static PathSegmentCollections Parse(string points, Matrix<double> m)
    {
      PathSegmentCollections segmentCollections = new PathSegmentCollections();
      // The same point parsing as polylines, but the figure is marked closed.
      segmentCollections.Figures.Add(PathSegmentCollection.FromPolygon2D(SvgPolyline.CreateCollection(points), true));
      if (m != null)
        segmentCollections.TransformBy(m);
      return segmentCollections;
    }

    public override SvgVisualElement Clone()
    {
      // The stored text is reused as is, so the clone parses the same points again on its own
      // Parse call.
      return new SvgPolygon(this.Points, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgPolygon ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      string points = element.Attribute("points")?.Value;
      // Only a missing points attribute is rejected, so empty text still builds an element.
      if (points == null)
        return null;
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      elTransform.AddToFirst(transforms);
      return new SvgPolygon(points, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
