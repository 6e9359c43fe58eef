/*
 * Wraps a text path as path data, with drawing properties taken either from an SVG element or from
 * explicit values. RemoveBlank never discards text.
 */
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.BasicShapes;

namespace ScanCanvas.Figure.Svg.PathData
{
    public class SvgTextData : AbstractSvgPathData
    {
        public SvgTextPath TextPath { get; }
        public SvgTextData(SvgTextPath textPath, SvgVisualElement e) : base(e)
        {
            this.TextPath = textPath;
        }

        /// <summary>
        /// Unlike SvgPathData, this constructor passes empty strings to the base for the two string
        /// arguments rather than taking them from the caller.
        /// </summary>
        public SvgTextData(SvgTextPath textPath, int strokeThickness, IPaint stroke, IPaint fill, bool strokeDasharray = false,
            LineProperty.CutDrawType cutDrawType = LineProperty.CutDrawType.Cut, bool needAdjustPosition = false,
            LineProperty.LineType? lineType = null, bool visible = true) : base(strokeThickness, stroke, fill,
                strokeDasharray, "", "", cutDrawType, needAdjustPosition, lineType, visible)
        {
            this.TextPath = textPath;
        }

        public override ISvgPathData[] RemoveBlank()
        {
            return new ISvgPathData[] { this };
        }
    }
}
