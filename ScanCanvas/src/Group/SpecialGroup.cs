/*
 * Declares an abstract base for group kinds that, like Asset, pass true for the base flag.
 */
using ScanCanvas.Messages;


namespace ScanCanvas.Group
{
    public abstract class SpecialGroup : BaseGroup
    {
        public SpecialGroup(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, true, needMessage)
        {
        }
    }
}
