/*
 * Frame part kinds with explicit values 0 to 3, where None is 0.
 */
namespace ScanCanvas.Selection
{
    public enum SelectingFrameOn
    {
        None = 0,

        Point = 1,

        Move = 2,

        RotatePoint = 3
    }
}
