/*
 * Sequential-layout struct that embeds a GEO_TR_FPointArray by value, followed by the pointer
 * pAuxInfo.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct TRPath
    {
        public GEO_TR_FPointArray BezPath;

        public IntPtr pAuxInfo;
    }
}
