/*
 * Paint contract exposing a color. Parse uses 0xFF000000 as its default color when the caller
 * omits one.
 */
namespace ScanCanvas.Figure.Paint
{
    public interface IPaint
    {
        long Color { get; }

        IPaint Parse(long defaultColor = 0xFF000000);
    }
}
