/*
 * Dialog view model that shows the application's license text under a license title. Its single OK
 * button dismisses the dialog through the service passed in.
 */
using System.Collections.Generic;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class LicenseDialogViewModel : BaseDialogViewModel
    {
        IBaseDialogService dialogService;
        public LicenseDialogViewModel(IBaseDialogService service)
        {
            this.dialogService = service;
            // The license text is read once here through the container and is never refreshed
            // afterwards.
            this.LicenseText = CDI.Resolve<IApplicationEnvironmentService>().GetLicenseString();
        }

        /// <summary>
        /// Expression-bodied, so each read builds a new one-button list wired to the service's
        /// Dismiss.
        /// </summary>
        public override List<BaseDialogButton> CommonButtonList =>
            new List<BaseDialogButton>() {new BaseDialogButton(Resources.BUTTON_TITLE_OK, dialogService.Dismiss, BaseDialogButton.BaseDialogButtonStyleKind.Positive, true)};

        public string DialogTitleLabel => Resources.TITLE_LICENSE;

        public string LicenseText { get; }
    }
}
