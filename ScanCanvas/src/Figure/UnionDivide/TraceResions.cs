/*
 * Sequential-layout interop struct: the pointer pRegion, the unsigned counts nRegion and nAlloc,
 * and a trailing int id.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct TraceResions
    {
        public IntPtr pRegion;

        public uint nRegion;

        public uint nAlloc;

        public int id;
    }
}
