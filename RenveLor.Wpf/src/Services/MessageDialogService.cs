/*
 * Shows message dialogs through WindowServiceBase; ShowError moves onto the UI dispatcher and
 * delegates to MessageDialogServiceExtension.ShowError.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views;
using System.Windows;

namespace RenveLor.Wpf.Services
{
    public class MessageDialogService : WindowServiceBase, IMessageDialogService
    {
        public void Show(MessageData messageData)
        {
            ShowWindow(new MessageDialogView(), new MessageDialogViewModel(this, messageData), false);
        }

        public void ShowError(ErrorCode code)
        {
            // Invoke lets ShowError be called from any thread and blocks until the dialog call
            // returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageDialogServiceExtension.ShowError(this, code);
            });
        }
    }
}
