/*
 * Holds child visual elements and turns them into one path-data result. The output is collapsed so
 * callers get null for nothing, the item itself for one result, or a container for several. Clone
 * copies the container by cloning each child in order.
 */
using System.Collections.Generic;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgContainer : SvgVisualElement
  {
    public List<SvgVisualElement> TagList { get; } = new List<SvgVisualElement>();

    public SvgContainer(SvgTransformCollection transforms, SvgElementProperty el)
      : base(el, transforms)
    {
    }

    public override ISvgPathData Parse()
    {
      switch (this.TagList.Count)
      {
        case 0:
          return null;
        // A single child is parsed directly, without the clone and property merge that the
        // multi-child branch performs.
        case 1:
          return this.TagList[0].Parse();
        default:
          SvgPathDataList svgPathDataList = new SvgPathDataList();
          foreach (SvgVisualElement tag in this.TagList)
          {
            // Each child is cloned, so assigning the merged properties below does not change the
            // stored child. The merge combines this container's properties with the child's
            // through Apply.
            SvgVisualElement child = tag.Clone();
            child.ElementProperty.Assign(this.ElementProperty.Apply(tag.ElementProperty));
            ISvgPathData pathData = child.Parse();
            if (pathData != null)
              svgPathDataList.Add(pathData);
          }
          // Children that produced null are skipped, so this count can be lower than TagList's,
          // and the result is collapsed again.
          switch (svgPathDataList.Count)
          {
            case 0:
              return null;
            case 1:
              return svgPathDataList[0];
            default:
              return new SvgPathDataContainer(svgPathDataList.ToArray());
          }
      }
    }

    public override SvgVisualElement Clone()
    {
      SvgContainer svgContainer = new SvgContainer(this.Transforms.Clone(), this.ElementProperty.Clone());
      foreach (SvgVisualElement tag in this.TagList)
        svgContainer.TagList.Add(tag.Clone());
      return svgContainer;
    }
  }
}
