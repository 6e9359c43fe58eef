using TORMENEX.Core.Model;
using ScanCanvas;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Converts a freeform canvas object into drawing path data.
    /// </summary>
    public interface IPathDataService
    {
        /// <summary>
        /// freeform에 해당하는 DrawingPath를 리턴한다.
        /// </summary>
        DrawingPath GetPathData(IFreeForm freeform);
    }
}
