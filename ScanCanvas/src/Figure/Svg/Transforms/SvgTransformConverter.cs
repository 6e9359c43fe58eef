using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ScanCanvas.Figure.Svg.Transforms
{
    /// <summary>
    /// Reads an SVG transform attribute such as "translate(10,20) rotate(45)".
    /// </summary>
    public static class SvgTransformConverter
    {
        private static readonly Regex TransformPattern = new Regex(@"\s*(\w+)\s*\(([^)]*)\)\s*,?");

        /// <summary>
        /// Parses the transform list in written order, so the last one acts on the shape first.
        /// Null or blank text gives an empty collection; an unknown name, a wrong number of values
        /// or text outside the list throws FormatException.
        /// </summary>
        public static SvgTransformCollection ConvertFrom(string value)
        {
            var collection = new SvgTransformCollection();
            if (string.IsNullOrWhiteSpace(value))
            {
                return collection;
            }
            var matches = TransformPattern.Matches(value);
            if (matches.Cast<Match>().Sum(m => m.Length) != value.Length)
            {
                throw new FormatException("Invalid transform: " + value);
            }
            foreach (Match m in matches)
            {
                var args = m.Groups[2].Value.Split(new[] { ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToList();
                collection.Add(Create(m.Groups[1].Value, args));
            }
            return collection;
        }

        private static ISvgTransform Create(string name, List<double> a)
        {
            switch (name)
            {
                case "matrix" when a.Count == 6:
                    return new SvgMatrix(a);
                case "translate" when a.Count == 1 || a.Count == 2:
                    return new SvgTranslate(a[0], a.Count == 2 ? a[1] : 0);
                case "scale" when a.Count == 1 || a.Count == 2:
                    return new SvgScale(a[0], a.Count == 2 ? a[1] : a[0]);
                case "rotate" when a.Count == 1:
                    return new SvgRotate(a[0]);
                case "rotate" when a.Count == 3:
                    return new SvgRotate(a[0], a[1], a[2]);
                case "skewX" when a.Count == 1:
                    return new SvgMatrix(new List<double> { 1, 0, Math.Tan(a[0] * Math.PI / 180), 1, 0, 0 });
                case "skewY" when a.Count == 1:
                    return new SvgMatrix(new List<double> { 1, Math.Tan(a[0] * Math.PI / 180), 0, 1, 0, 0 });
                default:
                    throw new FormatException("Invalid transform: " + name);
            }
        }
    }
}
