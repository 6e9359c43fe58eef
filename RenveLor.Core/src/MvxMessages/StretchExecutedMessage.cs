/*
 * Carries only its sender; subscribers act on the message type alone.
 */
using MvvmCross.Plugin.Messenger;
namespace RenveLor.Core.MvxMessages
{
    public class StretchExecutedMessage : MvxMessage
    {
        public StretchExecutedMessage(object sender) : base(sender) { }
    }
}
