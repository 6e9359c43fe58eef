/*
 * Result codes for free-form combining. None is zero, and each error code has an explicit value
 * from 1 to 4.
 */
namespace ScanCanvas.Figure
{
    public enum FreeFormCombinerError
    {
        None = 0,

        ErrS07 = 1,

        ErrS12 = 2,

        ErrS22 = 3,

        ErrC01 = 4
    }
}
