/*
 * Builds a clip path from its child elements by parsing each child, ungrouping the results and
 * merging the figures of every path into one set of segments.
 */
using System.Linq;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
	public class SvgClipPath : SvgContainer
	{
		public SvgClipPath(SvgTransformCollection transforms, SvgElementProperty el) :
			base(transforms, el) { }

		public override ISvgPathData Parse()
		{
			// Children that parse to null are dropped, and ungrouped results that are not
			// SvgPathData are skipped.
			return new SvgClipPathData(new PathSegmentCollections(TagList.Select(tag => tag.Parse()).Where(parsed => parsed != null)
				.SelectMany(parsed => parsed.Ungroup()).OfType<SvgPathData>().SelectMany(data => data.Segments.Figures)), this);
		}

		public override SvgVisualElement Clone()
		{
			var result = new SvgClipPath(Transforms.Clone(), ElementProperty.Clone());
			// Each child is cloned rather than added as is.
			foreach (var each in TagList) result.TagList.Add(each.Clone());
			return result;
		}
	}
}
