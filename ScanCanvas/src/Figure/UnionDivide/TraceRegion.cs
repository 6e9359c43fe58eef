/*
 * Sequential-layout struct that embeds a TRPath and a TRPaths by value, then an int id, so their
 * sizes are part of its layout.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct TraceRegion
    {
        public TRPath OutsidePath;

        public TRPaths InsidePaths;

        public int id;
    }
}
