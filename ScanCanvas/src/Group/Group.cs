/*
 * Declares a sealed group kind that passes false for the base flag, unlike Asset and SpecialGroup.
 */
using ScanCanvas.Messages;

namespace ScanCanvas.Group
{
    public sealed class Group : BaseGroup
    {
        public Group(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, false, needMessage)
        {
        }
    }
}
