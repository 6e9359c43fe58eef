/*
 * Constants for the move point handle: border and fill color values, a border width and border
 * size of 2, and a stroke expansion of 10.
 */
namespace ScanCanvas.Selection
{
    public static class MovePoint
    {
        public const long BorderColor = 0xFF0000FF;

        public const long FillColor = 0x80FFFFFF;

        public const int BorderWidth = 2;

        public const int BorderSize = 2;

        public const int StrokeThicknessExpand = 10;
    }
}
