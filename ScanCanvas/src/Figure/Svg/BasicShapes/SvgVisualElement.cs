/*
 * Base for parsed SVG shapes, holding style properties and a transform list. Subclasses build path
 * data in Parse, which may return null as SvgText does, and make copies in Clone.
 */
namespace ScanCanvas.Figure.Svg.BasicShapes {
  using global::System.Xml.Linq;
  using ScanCanvas.Figure.Svg.DataTypes;
  using ScanCanvas.Figure.Svg.DocumentStructure;
  using ScanCanvas.Figure.Svg.PathData;
  using ScanCanvas.Figure.Svg.Transforms;

  public abstract class SvgVisualElement {
    public SvgElementProperty ElementProperty { get; }
    public SvgTransformCollection Transforms { get; }

    protected SvgVisualElement(SvgElementProperty elementProperty,
      SvgTransformCollection transforms) {
      this.ElementProperty = elementProperty;
      this.Transforms = transforms;
    }
    public abstract ISvgPathData Parse();

    public abstract SvgVisualElement Clone();
  }
}
