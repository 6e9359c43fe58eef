/*
 * Union and divide error codes with explicit values 0 to 4, where zero means no error.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    public enum eUNION_DIVIDE_ERR
    {
        UNION_DIVIDE_ERR_NO_ERR = 0,

        UNION_DIVIDE_ERR_MALLOC_ERR = 1,

        UNION_DIVIDE_ERR_NOOVERLAP = 2,

        UNION_DIVIDE_ERR_ILLEGAL_SHAPE = 3,

        UNION_DIVIDE_ERR_OTHER_ERR = 4
    }
}
