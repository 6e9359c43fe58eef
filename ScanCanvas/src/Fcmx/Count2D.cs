using System.Collections;
using System.Collections.Generic;
using ScanCanvas.Structures;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// The cells of an X by Y grid, enumerated row by row from (0,0).
    /// </summary>
    public class Count2D : IEnumerable<Point>
    {
        /// <summary>Gets the number of columns.</summary>
        public int X { get; }

        /// <summary>Gets the number of rows.</summary>
        public int Y { get; }

        /// <summary>
        /// Creates a grid of x columns and y rows.
        /// </summary>
        public Count2D(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Enumerates the cells; a count of 0 or less in either direction gives none.
        /// </summary>
        public IEnumerator<Point> GetEnumerator()
        {
            for (var y = 0; y < Y; y++)
            {
                for (var x = 0; x < X; x++)
                {
                    yield return new Point(x, y);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
