/*
 * Sequential-layout struct holding a managed UDPaths array instead of a raw pointer, with int
 * counts nPaths and nAlloc.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct UDPathsSet
    {
        public UDPaths[] pPaths;

        public int nPaths;

        public int nAlloc;
    }
}
