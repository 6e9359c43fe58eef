/*
 * Carries nothing but its sender, so subscribers react to its type.
 */
using MvvmCross.Plugin.Messenger;

namespace RenveLor.Core.MvxMessages
{
    public class FileStateUpdatedMessage : MvxMessage
    {
        public FileStateUpdatedMessage(object sender) : base(sender)
        {
        }
    }
}
