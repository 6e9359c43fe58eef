/*
 * Wraps a MessageData record for a message dialog: each display property reads straight through to
 * it, and one cached command runs a chosen button's action and then dismisses the dialog through
 * the injected service.
 */
using System;
using MvvmCross.ViewModels;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using System.Collections.Generic;

namespace RenveLor.Core.ViewModels
{
    public class MessageDialogViewModel : MvxViewModel
    {
        private IMessageDialogService service;

		/// <summary>
		/// Every display property below reads through this, so a null MessageData makes their
		/// getters throw.
		/// </summary>
		public MessageData MessageData { get; private set; }

		public MessageDialogType Type
		{
			get { return MessageData.Type; }
		}

		public string Title
		{
			get { return MessageData.Title; }
		}

		public string Message
		{
			get { return MessageData.Message; }
		}

		public string DetailMessage
		{
			get { return MessageData.DetailMessage; }
		}

		public List<MessageDialogButton> ButtonList
		{
			get { return MessageData.ButtonList; }
		}

        public string Image
        {
            get { return MessageData.Image; }
        }

        private PropertyBindableCommand<MessageDialogButton> buttonSelectedCommand;
        public PropertyBindableCommand<MessageDialogButton> ButtonSelectedCommand
        {
            get {
                // Created once on first read and reused. The button's PressedAction runs before
                // Dismiss, so a throwing or null action leaves the dialog open.
                return buttonSelectedCommand ?? (buttonSelectedCommand = new PropertyBindableCommand<MessageDialogButton>((MessageDialogButton button) => {
                    button.PressedAction.Invoke();
                    service.Dismiss();
                }));
            }
        }

		public MessageDialogViewModel(IMessageDialogService service, MessageData messageData)
        {
            this.service = service;
            this.MessageData = messageData;
        }
	}
}
