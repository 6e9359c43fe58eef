/*
 * Font weight that stores either a Windows weight or a Mac weight on a 0 to 15 scale and converts
 * to the other platform on read. The two mappings are not inverses, so a value can shift after a
 * round trip, and equality compares both derived forms.
 */
namespace ScanCanvas.Text
{
    public class FontWeight
    {
        public WinFontWeight WinFontWeight
        {
            get { return this.winFontWeight ?? MacToWin(this.MacFontWeight); }
        }

        public int MacFontWeight
        {
            get { return this.macFontWeight ?? WinToMac(this.WinFontWeight); }
        }

        private WinFontWeight? winFontWeight;
        private int? macFontWeight;

        public static FontWeight FromWin(WinFontWeight weight)
        {
            return new FontWeight { winFontWeight = weight, macFontWeight = null };
        }

        public static FontWeight FromMac(int weight)
        {
            return new FontWeight { winFontWeight = null, macFontWeight = weight };
        }

        public static WinFontWeight MacToWin(int macFontWeight)
        {
            // Maps pairs of Mac steps onto one Windows weight; anything outside 0 to 15, such as
            // -1, falls back to Normal. Example: 7 gives SemiBold, and WinToMac of SemiBold (600)
            // gives 8, so 7 comes back as 8.
            switch (macFontWeight)
            {
                case 0:
                    return WinFontWeights.Thin;
                case 1:
                case 2:
                    return WinFontWeights.ExtraLight;
                case 3:
                case 4:
                    return WinFontWeights.Light;
                case 5:
                    return WinFontWeights.Normal;
                case 6:
                    return WinFontWeights.Medium;
                case 7:
                case 8:
                    return WinFontWeights.SemiBold;
                case 9:
                case 10:
                    return WinFontWeights.Bold;
                case 11:
                case 12:
                    return WinFontWeights.UltraBold;
                case 13:
                case 14:
                    return WinFontWeights.ExtraBlack;
                case 15:
                    return WinFontWeights.UltraBlack;
                default:
                    return WinFontWeights.Normal;
            }
        }

        public static int WinToMac(WinFontWeight winFontWeight)
        {
            // Switches on the numeric weight, so aliases sharing a number, like ExtraLight and
            // UltraLight at 200, map to the same Mac step; unlisted numbers give 5.
            switch (winFontWeight.ToOpenTypeWeight())
            {
                case 100:
                    return 0;
                case 200:
                    return 1;
                case 300:
                    return 3;
                case 400:
                    return 5;
                case 500:
                    return 6;
                case 600:
                    return 8;
                case 700:
                    return 9;
                case 800:
                    return 11;
                case 900:
                    return 13;
                case 950:
                    return 15;
                default:
                    return 5;
            }
        }

        public override bool Equals(object obj)
        {
            var weight = obj as FontWeight;
            // WinFontWeight equality includes its name, so FromWin(DemiBold) and FromMac(8)
            // differ: both give Mac 8, but the latter derives SemiBold.
            return weight != null && this.MacFontWeight == weight.MacFontWeight && this.WinFontWeight == weight.WinFontWeight;
        }

        public override int GetHashCode()
        {
            return this.MacFontWeight.GetHashCode() ^ this.WinFontWeight.GetHashCode();
        }
    }

    /// <summary>
    /// Named points on the Mac scale; 5 matches the fallback used by both conversions.
    /// </summary>
    public static class MacFontWeights
    {
        public static int Thin { get; } = 0;
        public static int Normal { get; } = 5;
        public static int Bold { get; } = 9;
        public static int UltraBlack { get; } = 15;
    }
}
