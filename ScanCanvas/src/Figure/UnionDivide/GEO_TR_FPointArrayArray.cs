/*
 * Sequential-layout interop struct: the raw pointer pFPointArray with the unsigned counts
 * nFPointArray and nAlloc, in this field order.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct GEO_TR_FPointArrayArray
    {
        public IntPtr pFPointArray;

        public uint nFPointArray;

        public uint nAlloc;
    }
}
