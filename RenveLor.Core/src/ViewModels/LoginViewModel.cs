/*
 * View model for the login screen. LoginCommand maps a provider name to an OAuth type and runs the
 * login with the save-credentials choice. It calls the completion callback only when the login
 * succeeds. Other commands open the terms, privacy policy and news dialogs, and the remaining
 * properties supply region-based visibility and version text.
 */
using System.Globalization;
using System.Net.Http;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;
using MvvmCross.ViewModels;
using System;

namespace RenveLor.Core.ViewModels
{
    using Resources = RenveLor.Resources.Strings.Resources;
    // ReSharper disable once InconsistentNaming
    public class LoginViewModel : MvxViewModel
    {
        private readonly Action completeAction;
        private PropertyBindableCommand<string> loginCommand;
        private PropertyBindableCommand termsConditionsCommand;
        private PropertyBindableCommand privacyPolicyCommand;
        private PropertyBindableCommand newsCommand;

        /// <summary>
        /// The initial value is read from the saved settings when the instance is created. Later
        /// changes are not written back to the settings by this class.
        /// </summary>
        public bool IsSaveInfo { get; set; } = ApplicationSettingManager.Instance.Setting.SaveAuthInfo;

        public LoginViewModel(Action complete)
        {
            this.completeAction = complete;
        }

        private bool isLogin = true;
        public bool IsLogin
        {
            get { return this.isLogin; }
            // SetProperty stores the value and raises a change notification for bindings.
            set { SetProperty(ref this.isLogin, value); }
        }

        public PropertyBindableCommand<string> LoginCommand => 
            loginCommand ?? (loginCommand = new PropertyBindableCommand<string>(async (type) =>
            {
                // An unknown or null name falls back to the same value as "CanvasWorkspace". For
                // example, "Google" gives "google".
                var authType = type switch
                {
                    "Brother" => "ciam_am",
                    "Apple" => "apple",
                    "Google" => "google",
                    "CanvasWorkspace" => "canvasworkspace",
                    _ => "canvasworkspace",
                };
                // If the login returns false, nothing further happens. A null callback is
                // tolerated.
                if (await OAuthUtil.OAuthLogin(authType, IsSaveInfo))
                {
                    completeAction?.Invoke();
                }
            }));
        /// <summary>
        /// Depends on the device's current region, so it is true only when the region code is US.
        /// </summary>
        public bool IsBrotherAccountVisible => RegionInfo.CurrentRegion.TwoLetterISORegionName == "US";
        /// <summary>
        /// Each of the three dialog commands is created on first access and then reused.
        /// </summary>
        public PropertyBindableCommand TermsConditionsCommand => 
            termsConditionsCommand ?? (termsConditionsCommand = new PropertyBindableCommand(AgreementManager.Instance.ShowTermsOfService));
        
        public PropertyBindableCommand PrivacyPolicyCommand =>
            privacyPolicyCommand ?? (privacyPolicyCommand = new PropertyBindableCommand(AgreementManager.Instance.ShowPrivacyPolicy));
        
        public PropertyBindableCommand NewsCommand =>
            newsCommand ?? (newsCommand = new PropertyBindableCommand(NewsDataManager.Instance.ShowNewsDialog));
        /// <summary>
        /// The version string is joined to the label with a single space.
        /// </summary>
        public string VersionLabel => Resources.LABEL_VERSION + " " + CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionString();
    }
}
