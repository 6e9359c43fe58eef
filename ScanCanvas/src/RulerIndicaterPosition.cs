/*
 * Ruler indicator placement: upper is 0 and bottom is 1.
 */
namespace ScanCanvas
{
    public enum RulerIndicaterPosition
    {
        upper = 0,

        bottom = 1,
    }
}
