/*
 * Supplies the strings and the OK button for the dialog shown after a successful transfer. Each
 * text property makes the same two-way choice: SendFcmToArtspira gets its own strings, and every
 * other TransferType shares the general success strings.
 */
using System.Collections.Generic;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Services;

namespace RenveLor.Core.ViewModels
{
    using RenveLor.Resources.Strings;

    public class TransferSuccessDialogViewModel : BaseDialogViewModel
    {
        private IBaseDialogService dialogService;
        private TransferType transferType;

        public TransferSuccessDialogViewModel(IBaseDialogService service, TransferType type)
        {
            dialogService = service;
            transferType = type;
        }

        /// <summary>
        /// Rebuilt on each read; the single positive button dismisses through the dialog service
        /// passed in.
        /// </summary>
        public override List<BaseDialogButton> CommonButtonList => new List<BaseDialogButton> {
            new BaseDialogButton(Resources.BUTTON_TITLE_OK, this.dialogService.Dismiss, DisplayObjects.BaseDialogButton.BaseDialogButtonStyleKind.Positive,true)
        };

        public string Title
        {
            get
            {
                if (transferType == TransferType.SendFcmToArtspira)
                {
                    return Resources.LABEL_TRANSFER_ARTSPIRA_SUCCESS_TITLE;
                }
                return Resources.LABEL_TRANSFER_SUCCESS_TITLE;
            }
        }

        public string TitleText
        {
            get
            {
                if (transferType == TransferType.SendFcmToArtspira)
                {
                    return Resources.LABEL_TRANSFER_ARTSPIRA_SUCCESS_BODY;
                }
                // There is no separate receive branch here, so any type other than
                // SendFcmToArtspira, including SendFcmToScanNCut, gets the same body text.
                return Resources.TEXT_TRANSER_SUCCESS_BODY1;
            }
        }

        public string BodyText
        {
            get
            {
                if (transferType == TransferType.SendFcmToArtspira)
                {
                    return Resources.LABEL_TRANSFER_ARTSPIRA_SUCCESS_BODY_2;
                }
                return Resources.LABEL_TRANSFER_SUCCESS_BODY;
            }
        }
    }
}
