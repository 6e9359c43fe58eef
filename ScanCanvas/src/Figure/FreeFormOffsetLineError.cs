/*
 * Offset line result codes. None is zero and the errors take 1 to 3; ErrS22 is 3, as in
 * FreeFormCombinerError.
 */
namespace ScanCanvas.Figure
{
    public enum FreeFormOffsetLineError
    {
        None = 0,

        ErrS06 = 1,

        ErrS13 = 2,

        ErrS22 = 3
    }
}
