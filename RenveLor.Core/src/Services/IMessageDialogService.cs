/*
 * Message dialog shown from MessageData or from an ErrorCode, closed through Dismiss.
 */
using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    public interface IMessageDialogService : IWindowService
    {
        void Show(MessageData messageData);
        void ShowError(ErrorCode code);
    }
}
