/*
 * Keeps the raw d attribute of an SVG path and defers all geometry work to SvgPathSegmentParser.
 * That parser receives the whole transform collection rather than a single matrix. The text is
 * parsed anew on each Parse call, and Clone copies only the string, transforms and properties.
 */
using System.Xml.Linq;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgPath : SvgVisualElement
  {
    public string PathData { get; }

    public SvgPath(
      string pathData,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.PathData = pathData;
    }

    public override ISvgPathData Parse()
    {
      PathSegmentCollections source = SvgPath.Parse(this.PathData, this.Transforms);
      // Path data that yields no figures becomes an empty group rather than a SvgPathData with no
      // segments, so callers still get a non-null result.
      if (source.Count == 0)
        return new SvgPathDataGroup(new SvgPathDataGroup[0]);
      return new SvgPathData(source, this);
    }

    private static PathSegmentCollections Parse(
      string pathData,
      SvgTransformCollection transforms)
    {
      return SvgPathSegmentParser.Parse(pathData, transforms);
    }

    public override SvgVisualElement Clone()
    {
      return new SvgPath(this.PathData, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgPath ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      string pathData = element.Attribute("d")?.Value;
      // Only a missing d attribute rejects the element. An empty string is accepted and reaches
      // Parse like any other value.
      if (pathData == null)
        return null;
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      elTransform.AddToFirst(transforms);
      return new SvgPath(pathData, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
