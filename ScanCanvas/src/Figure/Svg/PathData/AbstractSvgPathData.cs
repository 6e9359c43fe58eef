/*
 * Holds the paint, dashing, visibility and cut, draw or print settings shared by SVG path data.
 * The values come either from explicit constructor arguments or from an SVG visual element. In the
 * second case, the element's string properties are parsed into typed values, and unreadable
 * strings fall back to defaults. Ungroup and RemoveBlank return the instance on its own, and
 * subclasses can override them.
 */
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Geometry;
using System;

namespace ScanCanvas.Figure.Svg.PathData
{
    public abstract class AbstractSvgPathData : ISvgPathData
    {
        #region override
        public IPaint Stroke { get; set; }
        public IPaint Fill { get; set; }

        public String StoneSize { get; }

        public String Piercing { get; }


        public LineProperty.CutDrawType CutDrawType { get; }

        public bool NeedAdjustPosition { get; }

        public LineProperty.LineType? LineType { get; }

        public bool StrokeDasharray { get; }

        public Boolean Visible { get; }

        /// <summary>
        /// Taken from the shared pen setting when the instance is created.
        /// </summary>
        public int StrokeThickness { get; } = FreeFormCommonSetting.Instance.Pen.StrokeThickness;

        #endregion
        /// <summary>
        /// With only the first three arguments, dashing is off, StoneSize and Piercing are empty,
        /// CutDrawType is Cut, there is no position adjustment, LineType is null and the data is
        /// visible.
        /// </summary>
        public AbstractSvgPathData(int strokeThickness, IPaint stroke, IPaint fill, bool strokeDasharray = false, string ss = "", string piercing = "", LineProperty.CutDrawType cutDrawType = LineProperty.CutDrawType.Cut, bool needAdjustPosition = false, LineProperty.LineType? lineType = null, Boolean visible = true)
        {
            Stroke = stroke;
            Fill = fill;
            StrokeDasharray = strokeDasharray;
            StoneSize = ss;
            Piercing = piercing;
            CutDrawType = cutDrawType;
            NeedAdjustPosition = needAdjustPosition;
            LineType = lineType;
            Visible = visible;
        }
        public AbstractSvgPathData(SvgVisualElement elem)
        {
            var el = elem.ElementProperty;
            // Runs before SvgElementPropertyValue.Parse, so the parse reads the element after its
            // transforms have been applied to its paint.
            el.ApplyPaintTransform(elem.Transforms);
            var val = SvgElementPropertyValue.Parse(el);

            Stroke = val.Stroke;
            Fill = val.Fill;
            StrokeDasharray = val.StrokeDasharray;
            StoneSize = el.StoneSize;
            Piercing = el.Piercing;
            Visible = val.Visible;

            CutDrawType = ConvertCutDrawType(el.CutDrawType);

            // A failed parse, for example on null or "yes", leaves b false, so NeedAdjustPosition
            // defaults to false.
            Boolean.TryParse(el.NeedAdjustPosition, out var b);
            NeedAdjustPosition = b;

            LineProperty.LineType? lineType = null;
            // If the string does not name a LineType member, LineType stays null.
            if (Enum.TryParse(el.LineType, out LineProperty.LineType t))
            {
                lineType = t;
            }

            LineType = lineType;

        }

        /// <summary>
        /// Non-numeric input returns Cut.
        /// </summary>
        private LineProperty.CutDrawType ConvertCutDrawType(string strValue)
        {
            if (!int.TryParse(strValue, out int rvInt))
            {
                return LineProperty.CutDrawType.Cut;
            }

            // The bits are checked in a fixed order: 1, then 2, 8 and 16, and the lowest bit set
            // wins. For example, "6" has bit 2 set and gives Draw, "24" gives Print, and "4"
            // matches no bit and falls through to Cut.
            if ((rvInt & 1) != 0)
            {
                return LineProperty.CutDrawType.Cut;
            }else if ((rvInt & 2) != 0)
            {
                return LineProperty.CutDrawType.Draw;
            }else if ((rvInt & 8) != 0)
            {
                return LineProperty.CutDrawType.Print;
            }else if ((rvInt & 16) != 0)
            {
                return LineProperty.CutDrawType.Embroidery;
            }
            return LineProperty.CutDrawType.Cut;
        }

        /// <summary>
        /// Returns the data as a one-element array, so callers can treat leaf data and grouped data
        /// alike.
        /// </summary>
        public virtual ISvgPathData[] Ungroup()
        {
            return new ISvgPathData[] { this };
        }

        /// <summary>
        /// Leaf data is kept as it is; subclasses drop themselves when they draw nothing.
        /// </summary>
        public virtual ISvgPathData[] RemoveBlank()
        {
            return new ISvgPathData[] { this };
        }

        #region class SvgElementPropertyValue

        /// <summary>
        /// Holds the typed paint, dashing and visibility values read from an SvgElementProperty.
        /// </summary>
        public class SvgElementPropertyValue
        {
            public IPaint Stroke { get; }
            public IPaint Fill { get; }
            public bool StrokeDasharray { get; }
            public Boolean Visible { get; }
            public int StrokeThickness { get; } = FreeFormCommonSetting.Instance.Pen.StrokeThickness;

            public SvgElementPropertyValue(IPaint stroke, IPaint fill, Boolean strokeDasharray, Boolean visible)
            {
                Stroke = stroke;
                Fill = fill;
                StrokeDasharray = strokeDasharray;
                Visible = visible;
            }
            public static SvgElementPropertyValue Parse(SvgElementProperty el)
            {
                /// StorkeIsNothing
                var stroke = el.Stroke ?? new SvgPaint(el.Piercing == "true" ? "black" : "none");
                // A missing stroke becomes black only when Piercing is exactly "true"; any other
                // value gives "none".
                IPaint stroke2 = stroke.Parse(0xff000000);

                // A missing fill defaults to black.
                var fill = (el.Fill ?? new SvgPaint("black")).Parse(0xffffffff);

                // Only a Display of exactly "none" hides the element, so a null Display counts as
                // visible.
                var display = el.Display != "none";

                return new SvgElementPropertyValue(stroke2, fill, StringToStrokeDasharray(el.StrokeDasharray), display);
            }

            public static Boolean StringToStrokeDasharray(String strokeDasharray)
            {
                if (String.IsNullOrEmpty(strokeDasharray))
                {
                    return false;
                }

                // Commas and spaces both separate entries, so "5, 3" splits into "5" and "3" and
                // the result is dashed.
                var values = strokeDasharray.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Input made only of separators, such as " , ", leaves no entries and counts as
                // solid.
                if (values.Length == 0)
                {
                    return false;
                }

                // Only a lone "0" or "none" counts as solid. "0,0" has two entries and is reported as
                // dashed.
                if (values.Length == 1 && (values[0].Trim() == "0" || values[0].Trim() == "none"))
                {
                    return false;
                }

                return true;
            }
        }
        #endregion
    }
}
