/*
 * Supplies the strings and the single OK button for the dialog shown when a transfer fails. Title
 * and body text are chosen from the TransferType given at construction, and each property switches
 * on that stored type every time it is read.
 */
using System.Collections.Generic;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Services;

namespace RenveLor.Core.ViewModels
{
    using RenveLor.Resources.Strings;

    public class TransferFailDialogViewModel : BaseDialogViewModel
    {
        private IBaseDialogService dialogService;
        private TransferType failType;

        public TransferFailDialogViewModel(IBaseDialogService service, TransferType type)
        {
            dialogService = service;
            failType = type;
        }

        /// <summary>
        /// A new list is built on each read; its only button calls the dialog service's Dismiss.
        /// </summary>
        public override List<BaseDialogButton> CommonButtonList => new List<BaseDialogButton> {
            new BaseDialogButton(Resources.BUTTON_TITLE_OK, this.dialogService.Dismiss, DisplayObjects.BaseDialogButton.BaseDialogButtonStyleKind.Positive,true)
        };

        public string Title
        {
            get
            {
                // Only SendFcmToArtspira has its own title; every other type shares the general
                // failure title.
                if (failType == TransferType.SendFcmToArtspira)
                {
                    return Resources.LABEL_TRANSFER_ARTSPIRA_FAIL_TITLE;
                }
                return Resources.LABEL_TRANSFER_FAIL_TITLE;
            }
        }

        public string TitleText
        {
            get
            {
                // The two send types each get their own text; any other type falls through to the
                // receive-data failure text.
                switch (failType)
                {
                    case TransferType.SendFcmToScanNCut:
                        return Resources.TEXT_TRANSER_FAIL_BODY1;
                    case TransferType.SendFcmToArtspira:
                        return Resources.TEXT_TRANSER_ARTSPIRA_FAIL_BODY;
                    default:
                        return Resources.TEXT_RECEIVE_DATA_FAIL_BODY1;
                }
            }
        }

        public string BodyText
        {
            get
            {
                // Uses the same three-way split as TitleText, so the title and body always come
                // from the same branch.
                switch (failType)
                {
                    case TransferType.SendFcmToScanNCut:
                        return Resources.TEXT_TRANSER_FAIL_BODY2;
                    case TransferType.SendFcmToArtspira:
                        return Resources.TEXT_TRANSER_ARTSPIRA_FAIL_BODY2;
                    default:
                        return Resources.TEXT_RECEIVE_DATA_FAIL_BODY2;
                }
            }
        }

        public string TransferGuideLinkText
        {
            get
            {
                // Only SendFcmToScanNCut shows the guide link; other types get an empty string,
                // and ShouldEnableForTransferGuide uses the same test.
                if (failType == TransferType.SendFcmToScanNCut)
                {
                    return Resources.TEXT_TRANSFER_GUIDE;
                }
                return "";
            }
        }

        public bool ShouldEnableForTransferGuide
        {
            get
            {
                return failType == TransferType.SendFcmToScanNCut;
            }
        }
    }
}
