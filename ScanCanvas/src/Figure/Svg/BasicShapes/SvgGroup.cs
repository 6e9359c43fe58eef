/*
 * Parses like a plain container but marks a multi-result output as a group. Parse relies on the
 * base collapse, so only a SvgPathDataContainer is rewrapped, as a SvgPathDataGroup over the same
 * items. Null or single results pass through unchanged.
 */
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgGroup : SvgContainer
  {
    public SvgGroup(SvgTransformCollection transforms, SvgElementProperty el)
      : base(transforms, el)
    {
    }

    public override ISvgPathData Parse()
    {
      ISvgPathData pathData = base.Parse();
      if (!(pathData is SvgPathDataContainer svgPathDataContainer))
        return pathData;
      ISvgPathData[] items = svgPathDataContainer.Items;
      return new SvgPathDataGroup(items);
    }

    /// <summary>
    /// Rebuilt here so the copy is a SvgGroup and keeps the group wrapping in Parse; the base Clone
    /// would produce a plain SvgContainer.
    /// </summary>
    public override SvgVisualElement Clone()
    {
      SvgGroup svgGroup = new SvgGroup(this.Transforms.Clone(), this.ElementProperty.Clone());
      foreach (SvgVisualElement tag in this.TagList)
        svgGroup.TagList.Add(tag.Clone());
      return svgGroup;
    }
  }
}
