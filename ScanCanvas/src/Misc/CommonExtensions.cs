using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// Extension methods shared by the engine and its callers.
    /// </summary>
    public static class CommonExtensions
    {
        /// <summary>
        /// Expands a tree depth first: a group gives its members, recursively; anything else gives
        /// itself.
        /// </summary>
        public static IEnumerable<T> ExpandGroup<T, TGroup>(this T item, Func<TGroup, IEnumerable<T>> children) where TGroup : T
        {
            if (item is TGroup g)
            {
                return children(g).SelectMany(child => child.ExpandGroup(children));
            }
            return new[] { item };
        }

        /// <summary>
        /// Rounds to the nearest integer, halves away from zero.
        /// </summary>
        public static int ToInt(this double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Parses an enum member name, ignoring case; text that names no member gives the default.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue = default(T)) where T : struct
        {
            return Enum.TryParse(value, true, out T result) && Enum.IsDefined(typeof(T), result) ? result : defaultValue;
        }

        /// <summary>
        /// The only element, or the default value when there are none or more than one.
        /// </summary>
        public static T SingleValue<T>(this IEnumerable<T> source)
        {
            using (var e = source.GetEnumerator())
            {
                if (!e.MoveNext())
                {
                    return default(T);
                }
                var value = e.Current;
                return e.MoveNext() ? default(T) : value;
            }
        }

        /// <summary>
        /// The only element that matches, or the default value when none or several match.
        /// </summary>
        public static T SingleValue<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Where(predicate).SingleValue();
        }

        /// <summary>
        /// The segment as a sequence of one.
        /// </summary>
        public static IEnumerable<T> AsEnumerable<T>(this T segment) where T : IPathSegment
        {
            yield return segment;
        }

        /// <summary>
        /// The value stored under the key, or the default value when there is none.
        /// </summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }

        /// <summary>
        /// The smallest rectangle holding all the rectangles; none gives <see cref="Rect.Empty"/>.
        /// </summary>
        public static Rect Union(this IEnumerable<Rect> rects)
        {
            return rects.Aggregate(Rect.Empty(), Rect.Union);
        }

        /// <summary>
        /// The axis-aligned bounds of the rectangle's corners mapped by a 3x3 affine matrix.
        /// </summary>
        public static Rect TransformBy(this Rect rect, Matrix<double> m)
        {
            var corners = new[] { rect.TopLeft, rect.TopRight, rect.BottomLeft, rect.BottomRight };
            return corners.Select(p => p.TransformBy(m)).Select(p => new Rect(p, p)).Union();
        }
    }
}
