/*
 * Holds only its sender; subscribers respond to its type alone.
 */
using MvvmCross.Plugin.Messenger;
namespace RenveLor.Core.MvxMessages
{
	public class TextPropertyChangedMessage:MvxMessage
	{
		public TextPropertyChangedMessage(object sender) : base(sender)
		{
			
		}
	}
}
