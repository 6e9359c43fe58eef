/*
 * Rhinestone result codes. Values are local to this enum: ErrS07 is 2 here but 1 in
 * FreeFormCombinerError.
 */
namespace ScanCanvas.Figure
{
    public enum FreeFormRhinestoneError
    {
        None = 0,

        ErrS05 = 1,

        ErrS07 = 2,

        ErrS23 = 3,

        ErrS99 = 4
    }
}
