/*
 * Resolves an SVG use element by cloning the definition it references and applying the use
 * element's properties to that clone. It then rebuilds the clone's transform list. Returns null
 * when the href is absent or not in defs.
 */
namespace ScanCanvas.Figure.Svg.BasicShapes {
  using global::System.Xml.Linq;
  using ScanCanvas.Figure.Svg.DataTypes;
  using ScanCanvas.Figure.Svg.DocumentStructure;
  using ScanCanvas.Figure.Svg.Transforms;
  using System.Collections.Generic;
  using System.Linq;

  public sealed class SvgUse {
    private SvgUse() { }
    public static SvgVisualElement ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs) {

      var href = SvgXlinkHrefAttribute.GetValue(element);
      var transformsString = element.Attribute("transform")?.Value;
      if (href == null) {
        return null;
      }
      if (!defs.Contains(href)) {
        return null;
      }
      var obj = defs.GetElement(href);
      // Cloning leaves the shared definition unchanged when several use elements reference it.
      var objClone = obj.Clone();
      objClone.ElementProperty.ApplyUse(elementProperty, new SvgElementProperty().Apply(element, defs));
      // The list holds the inherited transforms, then the use element's own, then the
      // definition's, and finally replaces the clone's transforms.
      var elTransform = SvgTransformConverter.ConvertFrom(transformsString);
      if (transforms != null) {
        elTransform.InsertRange(0, transforms);
      }
      if (objClone.Transforms != null) {
        elTransform.AddRange(objClone.Transforms);
      }
      objClone.Transforms.Assign(elTransform);
      return objClone;
    }

  }
}
