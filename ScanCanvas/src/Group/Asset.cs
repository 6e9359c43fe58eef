/*
 * Declares an asset group that forwards owner, name and message flag to the base, passing true
 * where Group passes false.
 */
using ScanCanvas.Messages;

namespace ScanCanvas.Group
{
    /// <summary>
    /// 资产类型， 该对象包含的对象均是关联对象，选区操作时强制切换为整体操作
    /// </summary>
    public class Asset : BaseGroup
    {
        public Asset(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, true, needMessage)
        {
        }
    }
}
