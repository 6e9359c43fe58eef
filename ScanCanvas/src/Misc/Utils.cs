using System;
using System.Linq;

namespace ScanCanvas.Misc
{
    /// <summary>
    /// Small numeric helpers.
    /// </summary>
    public static class Utils
    {
        /// <summary>The smallest of the values.</summary>
        public static double Min(params double[] values) => values.Min();

        /// <summary>The largest of the values.</summary>
        public static double Max(params double[] values) => values.Max();

        /// <summary>Distance of (x, y) from the origin.</summary>
        public static double Distance(double x, double y) => Math.Sqrt(x * x + y * y);

        /// <summary>Distance between (x1, y1) and (x2, y2).</summary>
        public static double Distance(double x1, double y1, double x2, double y2) => Distance(x2 - x1, y2 - y1);

        /// <summary>Tells whether two values differ by less than the precision.</summary>
        public static bool IsEqual(double v1, double v2, double precision = 1e-9) => Math.Abs(v1 - v2) < precision;

        /// <summary>The value clamped to the range min to max.</summary>
        public static T InRange<T>(T min, T max, T value) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
