/*
 * Shows a view model in a window found by a naming convention, and forwards the two transfer
 * dialogs through the IBaseDialogService interface.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace RenveLor.Wpf.Services
{
    public class BaseDialogService : WindowServiceBase, IBaseDialogService
    {
        public void ShowWindow(MvxViewModel viewModel)
        {
            // ResolveWindow returns null when no window type matches, and that null is passed on
            // unchanged.
            this.ShowWindow(this.ResolveWindow(viewModel), viewModel, true);
        }

        /// <summary>
        /// The first window type whose name contains the view model name minus "ViewModel" wins.
        /// Returns null if none matches. The window needs a parameterless constructor.
        /// </summary>
        private Window? ResolveWindow(MvxViewModel viewModel)
        {
            // Every type in the executing assembly is scanned on each call. A SettingsViewModel
            // looks for "Settings", so both SettingsWindow and AdvancedSettingsWindow would match,
            // and whichever reflection lists first wins.
            var windowView = Assembly.GetExecutingAssembly().GetTypes()
                                  .FirstOrDefault((Type t) => t.IsSubclassOf(typeof(Window)) &&
                                                  t.Name.Contains(viewModel.GetType().Name.Replace("ViewModel", "")));

            if (windowView == null)
            {
                return null;
            }

            return Activator.CreateInstance(windowView) as Window;
        }

        public void ShowTransferFailDialog(TransferType failType = TransferType.SendFcmToScanNCut) {
            ((IBaseDialogService)this).ShowTransferFailDialog(failType);
        }

        public void ShowTransferSuccessDialog(TransferType transferType = TransferType.SendFcmToScanNCut) {
            ((IBaseDialogService)this).ShowTransferSuccessDialog(transferType);
        }
    }
}
