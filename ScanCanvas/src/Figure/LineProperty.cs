/*
 * Keeps a figure's line settings, which are a cut/draw kind and a dash style, and raises
 * LineChanged each time either property is assigned. DashedLineLength turns a dash style into an
 * on/off length pair, and DashedLineLengthSC passes that pair through UnitConverter.MMToSC.
 */
using System;
using System.Linq;
using ProtoBuf;
using ScanCanvas.Geometry;

namespace ScanCanvas.Figure
{
    [Serializable, ProtoContract]
    public class LineProperty
    {
        public enum CutDrawType
        {
            Cut,
            Draw,
            Emboss,
            Foil,
            Perforating,
            Guide,
            CutDraw,
            Print,
            Embroidery
        }

        private CutDrawType cutdraw;
        /// <summary>
        /// The setter raises LineChanged even when the new value equals the old one.
        /// </summary>
        public CutDrawType CutDraw { get => cutdraw; set { cutdraw = value; CallLineChanged(); } }

        public bool IsScanNCutObject =>
            CutDraw == CutDrawType.Cut ||
            CutDraw == CutDrawType.Draw ||
            CutDraw == CutDrawType.Perforating || 
            CutDraw == CutDrawType.CutDraw;

        public enum LineType
        {
            Line,
            DashedLine1_1,
            DashedLine1_3,
            DashedLine3_1,
            DashedLine3_3,
            DashedLine3_6,
            DashedLine3_9,
            DashedLine9_3
        }

        public static double[] DashedLineLength(LineType lineType)
        {
            switch (lineType)
            {
                case LineType.Line:
                    // A solid line becomes one unbroken on-length of double.MaxValue with a zero
                    // gap, so dash code can treat it like any other pattern.
                    return new double[] { double.MaxValue, 0 };
                case LineType.DashedLine1_1:
                    return new double[] { 1, 1 };
                case LineType.DashedLine1_3:
                    return new double[] { 1, 3 };
                case LineType.DashedLine3_1:
                    return new double[] { 3, 1 };
                case LineType.DashedLine3_3:
                    return new double[] { 3, 3 };
                case LineType.DashedLine3_6:
                    return new double[] { 3, 6 };
                case LineType.DashedLine3_9:
                    return new double[] { 3, 9 };
                case LineType.DashedLine9_3:
                    return new double[] { 9, 3 };
                default:
                    // This is reached only by a LineType value outside the declared members, such
                    // as an out-of-range cast.
                    throw new ArgumentException($"{lineType} not found");
            }
        }

        public static double[] DashedLineLengthSC(LineType lineType)
            => DashedLineLength(lineType).Select(length => UnitConverter.MMToSC(length)).ToArray();

        private LineType line;
        public LineType Line { get => line; set { line = value; CallLineChanged(); } }
        /// <summary>
        /// Unlike DashedLineLength, this gives null for a solid line instead of the MaxValue pair.
        /// </summary>
        public double[] DashArray => Line != LineType.Line ? DashedLineLength(Line) : null;

        public event EventHandler LineChanged;

        protected virtual void CallLineChanged()
        {
            // The event args are passed as null, so handlers must not read them.
            LineChanged?.Invoke(this, null);
        }
    }
}
