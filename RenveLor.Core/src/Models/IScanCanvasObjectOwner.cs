using ScanCanvas;

namespace RenveLor.Core.Models
{

    /// <summary>
    /// IScanCanvasOject를 가지는 오브젝트들의 Interface.
    /// </summary>
    public interface IScanCanvasObjectOwner
    {
        /// <summary>
        /// Canvas object held by the owner; the interface offers no setter.
        /// </summary>
        IScanCanvasObject ScanCanvasObject { get; }
    }
}
