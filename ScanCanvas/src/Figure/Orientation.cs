/*
 * Axis choice: X is 0, Y is 1, and XY, for both, is 2.
 */
namespace ScanCanvas.Figure
{
    public enum Orientation
    {
        X = 0,

        Y = 1,

        XY = 2
    }
}
