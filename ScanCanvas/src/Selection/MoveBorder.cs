/*
 * Constants for the move border: a color value and a width of 8.
 */
namespace ScanCanvas.Selection
{
    public static class MoveBorder
    {
        public const long BorderColor = 0xFFFFFF;

        public const int BorderWidth = 8;
    }
}
