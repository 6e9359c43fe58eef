/*
 * Fill rules: EvenOdd is 0 and Nonzero is 1.
 */
namespace ScanCanvas.Geometry
{
    public enum FillRule
    {
        EvenOdd = 0,

        Nonzero = 1
    }
}
