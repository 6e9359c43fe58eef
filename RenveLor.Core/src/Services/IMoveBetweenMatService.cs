using ScanCanvas;
using System.Collections.Generic;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// OpenGL subview를 생성해 IScanCanvasObject를 이동시킬 때 사용한다.
    /// </summary>
    public interface IMoveBetweenMatService
    {
        /// <summary>
        /// Starts moving the listed canvas objects between mats.
        /// </summary>
        void MoveStart(IList<IScanCanvasObject> scanCanvasObjectList);
    }
}
