using System;
using System.Collections.Generic;
using System.Linq;
using RenveLor.Core.Models;
namespace RenveLor.Core.Services
{
    using RenveLor.Resources.Strings;

    /// <summary>
    /// Message data.
    /// </summary>
    public class MessageData
    {
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public MessageDialogType Type { get; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }

        /// <summary>
        /// Gets or sets the detail message. (mainly developer error message)
        /// </summary>
        /// <value>The detail message.</value>
        public string DetailMessage { get; set; }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <value>The messages.</value>
        public Dictionary<string, string> Messages { get; private set; }

        /// <summary>
        /// Gets the button list.
        /// </summary>
        /// <value>The button list.</value>
        public List<MessageDialogButton> ButtonList { get; private set; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="T:RenveLor.Core.Services.MessageData"/> class.
        /// </summary>
        public MessageData(MessageDialogType type, string title, string message, List<MessageDialogButton> buttonList)
        {
            Type = type;
            Title = title;
            Message = message;
            ButtonList = buttonList;
        }

        /// <summary>
        /// buttonList must not be null, because it is enumerated immediately.
        /// </summary>
        public MessageData(MessageDialogType type, string title, string message, IEnumerable<ButtonType> buttonList)
            :this(type, title, message, buttonList.Select(GetButton).ToList())
        {
            
        }

        public MessageData(MessageDialogType type, string title, string message)
            :this(type, title, message, new[]{ButtonType.OK} )
        {
 
        }

        /// <summary>
        /// Any type other than OK becomes a Cancel button. Neither button has an action beyond
        /// closing the dialog.
        /// </summary>
        private static MessageDialogButton GetButton(ButtonType type)
        {
            if(type == ButtonType.OK)
            {
                return new MessageDialogButton(Resources.BUTTON_TITLE_OK, ()=>{}, ButtonStyle.Postive);
            }
            else
            {
                return new MessageDialogButton(Resources.BUTTON_TITLE_CANCEL, () =>{}, ButtonStyle.Normal);
            }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public string Image
        {
            get
            {
                ImageResourceTypes image;
                switch (Type)
                {

                    case MessageDialogType.Information:
                        image = ImageResourceTypes.Message_Information;
                        break;
                    case MessageDialogType.Warning:
                        image = ImageResourceTypes.Message_Warning;
                        break;
                    case MessageDialogType.Question:
                        image = ImageResourceTypes.Message_Question;
                        break;
                    case MessageDialogType.Checkmark:
                        image = ImageResourceTypes.Message_Checkmark;
                        break;
                    default:
                        // Error, and any type not listed, uses the error icon.
                        image = ImageResourceTypes.Message_Error;
                        break;
                }
                return CDI.Resolve<IImagePathService>().GetImagePath(image);
            }
        }
    }
}
