/*
 * Sequential-layout interop struct. pFPoint is a raw pointer with the unsigned counts nFPoint and
 * nAlloc, and the field order fixes the memory layout.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct GEO_TR_FPointArray
    {
        public IntPtr pFPoint;

        public uint nFPoint;

        public uint nAlloc;

        /// <summary>
        /// bClosed is a 32-bit int, not a bool.
        /// </summary>
        public int bClosed;
    }
}
