/*
 * Holds the traits that decide which shapes share a mat, and compares them by value so equal sets
 * match in lookups and as hash keys.
 */
using System.Linq;

namespace ScanCanvas.Arrange
{
    /// <summary>
    /// What shapes on one mat have in common: asset or not, cut or draw, and colours.
    /// </summary>
    public class SCObjectProps
    {
        public SCObjectProps(bool isAsset, bool isCut, long[] colors)
        {
            IsAsset = isAsset;
            IsCut = isCut;
            // A null colour array becomes empty, so Equals and GetHashCode never see null, and
            // null equals empty.
            Colors = colors ?? new long[0];
        }

        public bool IsAsset { get; }

        public bool IsCut { get; }

        public long[] Colors { get; }

        public bool Equals(bool isAsset, bool isCut, long[] colors)
        {
            // Colours must match in the same order, so {1, 2} and {2, 1} differ.
            return IsAsset == isAsset && IsCut == isCut && Colors.SequenceEqual(colors ?? new long[0]);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SCObjectProps;
            return other != null && Equals(other.IsAsset, other.IsCut, other.Colors);
        }

        public override int GetHashCode()
        {
            // The seed is 0 to 3 from the two flags, then each colour folds in as h * 31 + its
            // hash; with no colours, asset and cut give 3.
            return Colors.Aggregate((IsAsset ? 1 : 0) * 2 + (IsCut ? 1 : 0), (h, c) => h * 31 + c.GetHashCode());
        }
    }
}
