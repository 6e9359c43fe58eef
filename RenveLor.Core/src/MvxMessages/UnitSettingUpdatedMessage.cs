/*
 * Message with no payload beyond its sender; subscribers react to its type.
 */
using MvvmCross.Plugin.Messenger;

namespace RenveLor.Core.MvxMessages
{
    public class UnitSettingUpdatedMessage : MvxMessage
    {
        public UnitSettingUpdatedMessage(object sender) : base(sender)
        {
        }
    }
}
