/*
 * Backs the software update prompt. The constructor flags choose the message and icon, and both
 * closing commands go through the login service. UpdateCommand sets NeedUpdate before closing,
 * while CloseCommand leaves it false, so after the dialog closes NeedUpdate tells the two apart.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
    using RenveLor.Resources.Strings;

    public class UpdateDialogViewModel : MvxViewModel
    {
        private ILoginService service;
        /// <summary>
        /// Set from the constructor; when it is true and IsLatest is false, Message reports that an
        /// update is required.
        /// </summary>
        public bool IsMondateyUpdate { set; get; }
        public bool NeedUpdate { set; get; }
        public bool AlwaysCheckUpdate { set; get; }
        public bool IsLatest { set; get; }

        public UpdateDialogViewModel(bool isMondateyUpdate,ILoginService service,bool isLatest)
        {
            this.IsMondateyUpdate = isMondateyUpdate;
            this.NeedUpdate = false;
            this.service = service;
            this.IsLatest = isLatest;
            // Copied from the application settings when the dialog is created; this class does not
            // write it back.
            AlwaysCheckUpdate = Models.ApplicationSettingManager.Instance.Setting.AlwaysCheckUpdate;
        }

        public string Message
        {
            get
            {
                // IsLatest is checked first, so it overrides IsMondateyUpdate. Example: with both
                // true, the up-to-date message is shown.
                if (IsLatest)
                {
                    return Resources.MESSAGE_BODY_UP_TO_DATE;
                }
                if (IsMondateyUpdate)
                {
                    return Resources.MESSAGE_BODY_UPDATE_REQUIRED;
                }
                return Resources.MESSAGE_BODY_UPDATE_EXIST;
            }
        }

        public string ImagePath
        {
            get
            {
                // Information icon for the up-to-date case, question icon for either update
                // message.
                if (IsLatest)
                {
                    return Models.CDI.Resolve<IImagePathService>().GetImagePath(ImageResourceTypes.Message_Information);
                }else
                {
                    return Models.CDI.Resolve<IImagePathService>().GetImagePath(ImageResourceTypes.Message_Question);
                }
            }
        }

        private PropertyBindableCommand updateCommand;

        public PropertyBindableCommand UpdateCommand
        {
            get
            {
                return updateCommand ?? (updateCommand = new PropertyBindableCommand(() => {
                    // Set before CloseUpdateDialog, so it is already true when the close runs.
                    NeedUpdate = true;
                    service.CloseUpdateDialog();
                }));
            }
        }

        private PropertyBindableCommand closeCommand;

        public PropertyBindableCommand CloseCommand
        {
            get
            {
                return closeCommand ?? (closeCommand = new PropertyBindableCommand(() => {
                    service.CloseUpdateDialog();
                }));
            }
        }

        private PropertyBindableCommand showDetailsCommand;

        public PropertyBindableCommand ShowDetailsCommand
        {
            get
            {
                return showDetailsCommand ?? (showDetailsCommand = new PropertyBindableCommand(() =>
                {
                    // Tracks the analytics event and then opens the release notes URL; the dialog
                    // stays open.
                    CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_SoftwareUpdate, GoogleAnalyticsConsts.GAAction_CheckDetail, "", 1);
                    CDI.Resolve<IApplicationEnvironmentService>().ShowURL(URLUtil.GetReleaseNoteURL());
                }));
            }
        }
    }
}
