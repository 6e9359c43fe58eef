using RenveLor.Core.Models;
using RenveLor.Core.ViewModels;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Web dialogs for account, login, register and agreement screens.
    /// </summary>
    public interface IWebViewDialogService : IBaseDialogService
    {
        /// <summary>
        /// Returns the result of the account management dialog.
        /// </summary>
        bool ShowAccountManageDialog(AccountManagementDialogViewModel vm);

        /// <summary>
        /// Show login
        /// </summary>
        /// <param name="vm">WebLoginViewModel</param>
        /// <returns>User definition</returns>
        string ShowWebLoginDialog(WebLoginViewModel vm);


        /// <summary>
        /// Show register
        /// </summary>
        /// <param name="vm">WebLoginViewModel</param>
        /// <returns>User definition</returns>
        string ShowWebRegisterDialog(WebLoginViewModel vm);

        /// <summary>
        /// Returns whether the agreement dialog was accepted.
        /// </summary>
        bool ShowWebAgreementDialog(AgreementViewModel vm);
    }
}
