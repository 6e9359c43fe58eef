/*
 * Internal enum with four members pairing S and E, valued 0 to 3 by order.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    internal enum ConnectType
    {
        CTYPE_S_S,

        CTYPE_S_E,

        CTYPE_E_S,

        CTYPE_E_E
    }
}
