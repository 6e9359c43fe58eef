/*
 * Font weight value pairing a display name with its OpenType numeric weight, plus a fixed table of
 * named weights. Equality and hashing use both name and number, so aliases such as Normal and
 * Regular (both 400) are different values even though ToOpenTypeWeight returns the same number.
 * WinFontWeights converts between a weight and its position in that table.
 */
using System;
using System.Collections.Generic;

namespace ScanCanvas.Text
{
    public struct WinFontWeight
    {
        private string name;
        private int weight;

        /// <summary>
        /// Internal, so outside this assembly values come only from the WinFontWeights table or the
        /// struct default.
        /// </summary>
        internal WinFontWeight(string name, int weight)
        {
            this.name = name;
            this.weight = weight;
        }

        public override string ToString()
        {
            return name;
        }

        public int ToOpenTypeWeight()
        {
            return weight;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is WinFontWeight))
            {
                return false;
            }
            return this.Equals((WinFontWeight)obj);
        }

        public bool Equals(WinFontWeight other)
        {
            return name == other.name && weight == other.weight;
        }

        public static bool operator ==(WinFontWeight weight1, WinFontWeight weight2)
        {
            return weight1.Equals(weight2);
        }

        public static bool operator !=(WinFontWeight weight1, WinFontWeight weight2)
        {
            return !weight1.Equals(weight2);
        }

        public override int GetHashCode()
        {
            return weight ^ this.name.GetHashCode();
        }
    };

    public static class WinFontWeights
    {
        public static int GetFontWeight(WinFontWeight fontWeight)
        {
            // Returns the position in Weights via Equals, so Normal gives 4 and Regular 5; a
            // weight not in the table gives -1.
            return Weights.IndexOf(fontWeight);
        }

        public static WinFontWeight ToFontWeight(int fontWeight)
        {
            // Inverse of GetFontWeight for indices 0 to 15; any other index throws
            // ArgumentOutOfRangeException.
            return Weights[fontWeight];
        }

        public static WinFontWeight Thin { get; } = new WinFontWeight("Thin", 100);
        public static WinFontWeight ExtraLight { get; } = new WinFontWeight("ExtraLight", 200);
        public static WinFontWeight UltraLight { get; } = new WinFontWeight("UltraLight", 200);
        public static WinFontWeight Light { get; } = new WinFontWeight("Light", 300);
        public static WinFontWeight Normal { get; } = new WinFontWeight("Normal", 400);
        public static WinFontWeight Regular { get; } = new WinFontWeight("Regular", 400);
        public static WinFontWeight Medium { get; } = new WinFontWeight("Medium", 500);
        public static WinFontWeight DemiBold { get; } = new WinFontWeight("DemiBold", 600);
        public static WinFontWeight SemiBold { get; } = new WinFontWeight("SemiBold", 600);
        public static WinFontWeight Bold { get; } = new WinFontWeight("Bold", 700);
        public static WinFontWeight ExtraBold { get; } = new WinFontWeight("ExtraBold", 800);
        public static WinFontWeight UltraBold { get; } = new WinFontWeight("UltraBold", 800);
        public static WinFontWeight Black { get; } = new WinFontWeight("Black", 900);
        public static WinFontWeight Heavy { get; } = new WinFontWeight("Heavy", 900);
        public static WinFontWeight ExtraBlack { get; } = new WinFontWeight("ExtraBlack", 950);
        public static WinFontWeight UltraBlack { get; } = new WinFontWeight("UltraBlack", 950);

        /// <summary>
        /// Declared after the properties because static initializers run in textual order; placed
        /// earlier, it would be filled with default values. The order fixes the indices used above.
        /// </summary>
        private static List<WinFontWeight> Weights = new List<WinFontWeight>() { Thin, ExtraLight, UltraLight, Light, Normal, Regular, Medium, DemiBold, SemiBold, Bold, ExtraBold, UltraBold, Black, Heavy, ExtraBlack, UltraBlack };
    }

}
