/*
 * The eight handle positions. Values run down the left column from 0 to 2, then top and bottom
 * center take 3 and 4, then the right column takes 5 to 7.
 */
namespace ScanCanvas.Figure
{
    public enum PointPosition
    {
        TopLeft = 0,

        CenterLeft = 1,

        BottomLeft = 2,

        TopCenter = 3,

        BottomCenter = 4,

        TopRight = 5,

        CenterRight = 6,

        BottomRight = 7
    }
}
