/*
 * Message with no data beyond its sender; subscribers react to its type alone.
 */
using MvvmCross.Plugin.Messenger;

namespace RenveLor.Core.MvxMessages
{
    public class RhinestoneSizeChangedMessage : MvxMessage
    {
        public RhinestoneSizeChangedMessage(object sender) : base(sender)
        {
        }
    }
}
