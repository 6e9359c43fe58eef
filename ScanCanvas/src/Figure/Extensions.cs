/*
 * Maps a handle position to the handle that mirrors it, either through the centre or across one
 * axis. The two-argument overload handles the X and Y flips itself and hands the XY case to the
 * one-argument overload, so both give the same result for a mirror through the centre. Neither
 * method has a default result: a position or orientation that no switch case matches ends in an
 * InvalidOperationException.
 */
using System;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// The methods are extension methods on PointPosition, so callers write position.OppositeSide()
    /// or position.OppositeSide(orientation).
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Mirrors a handle through the centre: corners go to the opposite corner and edge
        /// midpoints to the opposite edge.
        /// </summary>
        public static PointPosition OppositeSide(this PointPosition position)
        {
            // Each mapping undoes itself when applied twice. For example, TopLeft goes to
            // BottomRight, and BottomRight goes back to TopLeft.
            switch (position)
            {
                case PointPosition.TopLeft:
                    return PointPosition.BottomRight;
                case PointPosition.TopCenter:
                    return PointPosition.BottomCenter;
                case PointPosition.TopRight:
                    return PointPosition.BottomLeft;
                case PointPosition.CenterLeft:
                    return PointPosition.CenterRight;
                case PointPosition.CenterRight:
                    return PointPosition.CenterLeft;
                case PointPosition.BottomLeft:
                    return PointPosition.TopRight;
                case PointPosition.BottomCenter:
                    return PointPosition.TopCenter;
                case PointPosition.BottomRight:
                    return PointPosition.TopLeft;
            }
            // Control reaches this line only for a value that none of the eight cases match, such
            // as an integer cast to PointPosition that is not one of the listed members.
            throw new InvalidOperationException("position not found");
        }

        /// <summary>
        /// X mirrors left and right and keeps the centre column in place; Y mirrors top and bottom
        /// and keeps the centre row; XY mirrors through the centre.
        /// </summary>
        public static PointPosition OppositeSide(this PointPosition position, Orientation orientation)
        {
            // Applying the X flip and then the Y flip gives the same result as XY for all eight
            // listed positions. For example, TopLeft goes to TopRight under X, then to BottomRight
            // under Y, which matches OppositeSide(TopLeft).
            switch (orientation)
            {
                case Orientation.X:
                    switch (position)
                    {
                        case PointPosition.TopLeft:
                            return PointPosition.TopRight;
                        case PointPosition.TopCenter:
                            return PointPosition.TopCenter;
                        case PointPosition.TopRight:
                            return PointPosition.TopLeft;
                        case PointPosition.CenterLeft:
                            return PointPosition.CenterRight;
                        case PointPosition.CenterRight:
                            return PointPosition.CenterLeft;
                        case PointPosition.BottomLeft:
                            return PointPosition.BottomRight;
                        case PointPosition.BottomCenter:
                            return PointPosition.BottomCenter;
                        case PointPosition.BottomRight:
                            return PointPosition.BottomLeft;
                    }
                    // Reached only for a position not listed, which then throws below.
                    break;
                case Orientation.Y:
                    switch (position)
                    {
                        case PointPosition.TopLeft:
                            return PointPosition.BottomLeft;
                        case PointPosition.TopCenter:
                            return PointPosition.BottomCenter;
                        case PointPosition.TopRight:
                            return PointPosition.BottomRight;
                        case PointPosition.CenterLeft:
                            return PointPosition.CenterLeft;
                        case PointPosition.CenterRight:
                            return PointPosition.CenterRight;
                        case PointPosition.BottomLeft:
                            return PointPosition.TopLeft;
                        case PointPosition.BottomCenter:
                            return PointPosition.TopCenter;
                        case PointPosition.BottomRight:
                            return PointPosition.TopRight;
                    }
                    break;
                case Orientation.XY:
                    // This case delegates to the one-argument overload, so any change to that
                    // mapping also changes the XY result here.
                    return position.OppositeSide();
            }
            // Also thrown when a position is not matched for the X or Y axis.
            throw new InvalidOperationException("Orientation not found");
        }
    }
}
