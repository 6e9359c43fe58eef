/*
 * Sequential-layout interop struct: the pointer pPath with the unsigned counts nPath and nAlloc.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct TRPaths
    {
        public IntPtr pPath;

        public uint nPath;

        public uint nAlloc;
    }
}
