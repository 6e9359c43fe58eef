/*
 * Choices for the original line, numbered explicitly: None is 0, Del is 1 and Draw is 2.
 */
namespace ScanCanvas.Figure
{
    public enum OffsetSelectedOriginalLine
    {
        None = 0,

        Del = 1,

        Draw = 2
    }
}
