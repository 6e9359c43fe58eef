/*
 * Sequential-layout interop struct: the pointer pRegions with the unsigned counts nRegions and
 * nAlloc, in that order.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct TraceRegionsSet
    {
        public IntPtr pRegions;

        public uint nRegions;

        public uint nAlloc;
    }
}
