/*
 * Extension methods that turn error codes, plain strings and USB transfer results into MessageData
 * and pass it to IMessageDialogService.Show. Code-based overloads fetch the text through
 * CanvasWorkspaceError and then fall through to the string overloads, which build an error or
 * warning MessageData with one OK button. Several overloads first record an analytics error, and
 * the tiling helpers show a fixed body with the caller's text as detail. ShowQuestion reads its
 * answer from closures set by the button actions, so the result is only meaningful once Show has
 * returned after a button was pressed.
 */
using System.Collections.Generic;
using RenveLor.Core.Models;
using MvvmCross;

namespace RenveLor.Core.Services
{
    using RenveLor.Resources.Strings;

    /// <summary>
    /// Extension methods for IMessageDialogService.
    /// </summary>
    public static class MessageDialogServiceExtension
    {
        /// <summary>
        /// Show error message.
        /// </summary>
        /// <param name="code">Code.</param>
        public static void ShowError(this IMessageDialogService service, ErrorCode code)
        {
            // Resolves the code to its message text, then delegates to ShowError(string), which
            // sets the error type and title and adds one OK button.
            service.ShowError(CanvasWorkspaceError.GetMessage(code));

        }
        
        /// <summary>
        /// Show error message and send GA error event.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <param name="code">Code.</param>
        /// <param name="gaCategory">Ga category.</param>
        public static void ShowError(this IMessageDialogService service, ErrorCode code, string gaCategory)
        {
            // Tracking comes first, so the error is recorded before any user interaction with the
            // dialog; the dialog then goes through the ErrorCode overload.
            CDI.Resolve<IGoogleAnalyticsService>().TrackError(gaCategory, code);
            service.ShowError(code);

        }

        /// <summary>
        /// Show error messages.
        /// </summary>
        /// <param name="errors">Errors.</param>
        public static void ShowError(this IMessageDialogService service, IEnumerable<ErrorCode> errors, string gaCategory)
        {
            // Each code becomes its own analytics event, while ConcatErrors merges all of them
            // into the text of a single dialog.
            var ga = CDI.Resolve<IGoogleAnalyticsService>();

            foreach (var e in errors)
            {
                ga.TrackError(gaCategory, e);
            }
            service.ShowError(CanvasWorkspaceError.ConcatErrors(errors));
        }


       
    

        /// <summary>
        /// Show warning message.
        /// </summary>
        /// <param name="code">Code.</param>
        public static void ShowWarning(this IMessageDialogService service, ErrorCode code)
        {
            // Same lookup as ShowError(ErrorCode), but routed to the warning overload, so only the
            // dialog type and title differ.
            service.ShowWarning(CanvasWorkspaceError.GetMessage(code));
        }

        /// <summary>
        /// Show error message.
        /// </summary>
        /// <param name="msg">Message.</param>
        public static void ShowError(this IMessageDialogService service, string msg)
        {
            // The three-argument MessageData constructor adds one positive OK button whose action
            // does nothing.
            var param = new MessageData(MessageDialogType.Error, Resources.MESSAGE_TITLE_ERROR, msg);
            service.Show(param);
        }

        /// <summary>
        /// Show warning message.
        /// </summary>
        /// <param name="msg">Message.</param>
        public static void ShowWarning(this IMessageDialogService service, string msg)
        {
            // Warning counterpart of ShowError(string): Warning type and warning title, with the
            // same single OK button.
            var param = new MessageData(MessageDialogType.Warning, Resources.MESSAGE_TITLE_WARN, msg);
            service.Show(param);
        }

        /// <summary>
        /// Show tiling warning message.
        /// </summary>
        public static void ShowTilingWarning(this IMessageDialogService service, string msg)
        {
            // The body is always the fixed N10105 text; msg only fills DetailMessage, and the
            // analytics event uses the same N10105 code.
            CDI.Resolve<IGoogleAnalyticsService>()
            .TrackError(GoogleAnalyticsConsts.GACategory_PC_Tiling, ErrorCode.N10105);

            var param = new MessageData(MessageDialogType.Warning, Resources.MESSAGE_TITLE_WARN, Resources.MESSAGE_BODY_N10105){
                DetailMessage = msg
            };
            service.Show(param);
        }

        /// <summary>
        /// Mirrors ShowTilingWarning with E10110 and an error dialog, and returns false in every
        /// case.
        /// </summary>
        public static bool ShowTilingError(this IMessageDialogService service, string msg)
        {
            CDI.Resolve<IGoogleAnalyticsService>()
            .TrackError(GoogleAnalyticsConsts.GACategory_PC_Tiling, ErrorCode.E10110);
            var param = new MessageData(MessageDialogType.Error, Resources.MESSAGE_TITLE_ERROR, Resources.MESSAGE_BODY_E10110){
                DetailMessage = msg
            };
            service.Show(param);
            return false; 
        }

        /// <summary>
        /// Show question dialog
        /// </summary>
        /// <param name="message">Message.</param>
        public static bool ShowQuestion(this IMessageDialogService service, string title, string msg, MessageDialogType type = MessageDialogType.Question)
        {
            // ret starts false, so a dialog closed without either button, or a Show that returns
            // before any press, yields false.
            var ret = false;
            // OK is styled positive and sets ret to true through the closure; Cancel sets it back
            // to false.
            var param = new MessageData(type, title, msg, new List<MessageDialogButton>(){
                new MessageDialogButton(Resources.BUTTON_TITLE_OK, ()=>{ret = true;}, ButtonStyle.Postive),
                new MessageDialogButton(Resources.BUTTON_TITLE_CANCEL, ()=>{ret = false;}, ButtonStyle.Normal)
            });
            service.Show(param);
            return ret;
        }

        /// <summary>
        /// Process for each return value of USB transfer process.
        /// </summary>
        /// <param name="status">USB transfer process status.</param>
        /// <param name="transferKind">USB transfer kind.</param>
        public static void ShowUsbTransferError(this IMessageDialogService service, TransferStatus status, TransferKind transferKind)
        {
            // A cut file (FCM) uses the first code in each pair, a firmware the second.
            var isPC = transferKind == TransferKind.FCM;

            // Each failure status picks one of two error codes by transfer kind; for example,
            // NotAccept with FCM shows E01040, and with any other kind E01140.
            switch (status)
            {
                // Success gets a checkmark dialog built from the FCM success title and body,
                // whatever the transfer kind.
                case TransferStatus.Success:
                    // success dialog
                    var message = new MessageData(
                        MessageDialogType.Checkmark,
                        Resources.LABEL_USB_TRANSFER_FCM_SUCCESS_TITLE,
                        Resources.LABEL_USB_TRANSFER_FCM_SUCCESS_BODY);
                    service.Show(message);
                    break;

                case TransferStatus.NotAccept:
                    service.ShowError(isPC ? ErrorCode.E01040 : ErrorCode.E01140); // A20 ,A26
                    break;

                case TransferStatus.ConnectionFail:
                    service.ShowError(isPC ? ErrorCode.E01041 : ErrorCode.E01141); // A21, A27
                    break;

                case TransferStatus.MultipleConnected:
                    service.ShowError(isPC ? ErrorCode.E01042 : ErrorCode.E01142); // A22, A28
                    break;

                case TransferStatus.Timeout:
                    service.ShowError(isPC ? ErrorCode.E01043 : ErrorCode.E01143); // A23, A29
                    break;

                case TransferStatus.InvalidInputData:
                    service.ShowError(isPC ? ErrorCode.E01044 : ErrorCode.E01144); // A24, A30
                    break;

                case TransferStatus.InternalError:
                    service.ShowError(isPC ? ErrorCode.E01045 : ErrorCode.E01145); // A25, A31
                    break;

                // Any other status shows nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// The analytics event always uses E01004 whatever failType is; the dialog comes from
        /// IBaseDialogService, resolved through the MvvmCross container rather than CDI.
        /// </summary>
        public static void ShowTransferFailDialog(this IMessageDialogService service, TransferType failType, string gaCategory)
        {
            CDI.Resolve<IGoogleAnalyticsService>()
                .TrackError(gaCategory, ErrorCode.E01004);

            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowTransferFailDialog(failType);
        }
    }
}
