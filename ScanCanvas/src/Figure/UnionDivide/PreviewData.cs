/*
 * Sequential-layout interop struct that pairs the raw pointer pPreviewData with its count nData.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct PreviewData
    {
        public IntPtr pPreviewData;

        public uint nData;
    }
}
