using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace RenveLor.Core.Models
{
    /// <summary>
    /// Scaling of engine objects about a common point, as the DXF import of FcmManager calls it.
    /// </summary>
    public static class ScanCanvasObjectExtensions
    {
        /// <summary>
        /// Scales the object by the rates about <paramref name="origin"/>: its size and its distance
        /// from the point both grow by the rates.
        /// </summary>
        public static void Resize(this IScanCanvasObject obj, double scaleX, double scaleY, DoublePoint origin)
        {
            ((BaseScanCanvasObject)obj).ScaleAt(scaleX, scaleY, origin);
        }
    }
}
