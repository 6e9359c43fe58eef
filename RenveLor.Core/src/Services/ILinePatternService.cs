using System.Collections.Generic;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Supplies the line patterns offered for strokes.
    /// </summary>
    public interface ILinePatternService
    {
        /// <summary> 
        /// 모든 Line Pattern을 리턴 
        /// </summary> 
        /// <returns>모든 Line Pattern</returns> 
        List<LinePatternDisplayInfo> GetLinePatternDisplayInfoList();
    }
}
