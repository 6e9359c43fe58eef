/*
 * Messenger message that carries a ControlModeTypes value and a float flag, both set by the
 * constructor and still writable afterwards.
 */
using RenveLor.Core.DisplayObjects;
using MvvmCross.Plugin.Messenger;
namespace RenveLor.Core.MvxMessages
{
    public class DockFloatMessage : MvxMessage
    {

        public DockFloatMessage(object sender, ControlModeTypes type, bool isFloat)
            : base(sender)
        {

            ViewType = type;
            IsFloated = isFloat;
        }

        public ControlModeTypes ViewType { get; set; }

        public bool IsFloated { get; set; }
    }
}
