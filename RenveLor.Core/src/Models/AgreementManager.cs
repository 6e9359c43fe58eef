using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels;

namespace RenveLor.Core.Models
{
    using RenveLor.Resources.Strings;

    /// <summary>
    /// Agreement manager.
    /// 
    /// </summary>
    public class AgreementManager
    {
        /// <summary>
        /// The lazy creation is not synchronized, so concurrent first access can create two
        /// instances.
        /// </summary>
        private static AgreementManager instance;
        public static AgreementManager Instance
        {
            get
            {
                return instance ?? (instance = new AgreementManager());
            }
        }

        private TermsJson terms;
        private PrivacyPolicyJson privacy;

        /// <summary>
        /// Update info
        /// </summary>
        /// <returns></returns>
        public async Task UpdateAgreementsInfo()
        {
            // Sequential. Each call shows an error dialog on failure and stores its result even
            // when that result is null.
            await GetTermsConditionsInfo();
            await GetPrivacyPolicyInfo();
        }


        /// <summary>
        /// サーバーチェックなしにサーバから情報取得を更新
        /// </summary>
        /// <returns>The agreements info without check.</returns>
        public async Task UpdateAgreementsInfoWithoutCheck()
        {
            // A null dialog service means failures are silent. Both requests run in parallel.
            var termsTask = GetAgreementInfo<TermsJson>(URLUtil.GetTermsConditionsUrl(), null);
            var privacyTask = GetAgreementInfo<PrivacyPolicyJson>(URLUtil.GetPrivacyPolicyUrl(), null);

            await Task.WhenAll(termsTask, privacyTask);

            // Overwrites any earlier data, including with null on failure.
            terms = termsTask.Result;
            privacy = privacyTask.Result;
        }

        /// <summary>
        /// Determines if need show terms conditions.
        /// </summary>
        /// <returns><c>true</c> if need show terms conditions; otherwise, <c>false</c>.</returns>
        public bool NeedShowTermsConditions
        {
            get
            {
                // latest_IDが異なる場合は表示必要 (時間の関係で日付比較は仕様変更)
                return (terms?.CurrentId != terms?.LatestId && !string.IsNullOrEmpty(terms?.Url));
            }
        }

        /// <summary>
        /// Determines if need show privacy policy.
        /// </summary>
        /// <returns><c>true</c> if need show privacy policy; otherwise, <c>false</c>.</returns>
        public bool NeedShowPrivacyPolicy
        {
            get
            {
                // The same rule as for the terms: a differing id is required together with a
                // non-empty URL.
                return (privacy?.CurrentId != privacy?.LatestId && !string.IsNullOrEmpty(privacy?.Url));
            }
        }

        /// <summary>
        /// Gets the terms conditions URL.
        /// </summary>
        /// <value>The terms conditions URL.</value>
        public string TermsConditionsUrl
        {
            get
            {
                return terms?.Url;
            }
        }

        /// <summary>
        /// Gets the privacy policy URL.
        /// </summary>
        /// <value>The privacy policy URL.</value>
        public string PrivacyPolicyUrl
        {
            get
            {
                return privacy?.Url;
            }
        }

        /// <summary>
        /// Shows the agreements.
        /// </summary>
        /// <returns><c>true</c>, if agreements was shown, <c>false</c> otherwise.</returns>
        /// <param name="completedSignup">アカウント作成済みかどうか</param>
        public bool ShowAgreements(bool completedSignup)
        {
            // When the account has not finished sign-up, both documents are shown regardless of
            // the server state.
            var needShow = !completedSignup; // アカウント作成直後はサーバー側のチェック裏したくないので、強制表示。

            var showTerms = needShow || NeedShowTermsConditions;
            var showPrivacy = needShow || NeedShowPrivacyPolicy;

            // Declining the terms stops here, so the privacy policy is not shown and nothing is
            // posted.
            if (showTerms && !ShowAgreement(TermsConditionsUrl, Resources.TITLE_TERMS_AND_CONDITIONS, Resources.LABEL_AGREE_TO_TERMS_AND_CONDITIONS, true))
            {
                return false;
            }
            if (showPrivacy && !ShowAgreement(PrivacyPolicyUrl, Resources.BUTTON_PRIVACY_POLICY, Resources.LABEL_AGREE_TO_PRIVACY_POLICY, true))
            {
                return false;
            }

#pragma warning disable 4014
            // Fire-and-forget. Failures of the posts are ignored, and true is returned before the
            // server records the agreement. A forced show with null terms or privacy data throws
            // inside this task.
            Task.Run(async () =>
            {
                if (showTerms)
                {
                    // Terms are posted before the privacy policy, and only for the documents shown
                    // above.
                    await PostAgreeTermsConditions();
                }
                if (showPrivacy)
                {
                    await PostAgreePrivacyPolicy();
                }
            });
#pragma warning restore

            return true;
        }

        /// <summary>
        /// Shows the terms of service.
        /// </summary>
        public void ShowTermsOfService()
        {
            if (string.IsNullOrEmpty(TermsConditionsUrl))
            {
                // Show blocks until the fetch finishes, so the URL can be re-checked right after.
                // A failed fetch has already shown an error dialog.
                CDI.Resolve<IIndicatorDialogService>().Show(GetTermsConditionsInfo);
                if (string.IsNullOrEmpty(TermsConditionsUrl))
                    return;
            }
            // Viewing only, without agreement, so the return value is ignored and nothing is
            // posted.
            ShowAgreement(TermsConditionsUrl, Resources.TITLE_TERMS_AND_CONDITIONS, Resources.LABEL_AGREE_TO_TERMS_AND_CONDITIONS);
            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Login,
                GoogleAnalyticsConsts.GAAction_TOS, "", 1);
        }

        /// <summary>
        /// Shows the privacy policy.
        /// </summary>
        public void ShowPrivacyPolicy()
        {
            if (string.IsNullOrEmpty(PrivacyPolicyUrl))
            {
                CDI.Resolve<IIndicatorDialogService>().Show(GetPrivacyPolicyInfo);
                if (string.IsNullOrEmpty(PrivacyPolicyUrl))
                    return;
            }
            ShowAgreement(PrivacyPolicyUrl, Resources.BUTTON_PRIVACY_POLICY, Resources.LABEL_AGREE_TO_PRIVACY_POLICY);
        }

        /// <summary>
        /// Shows the agreement.
        /// </summary>
        /// <returns><c>true</c>, if agreement was shown, <c>false</c> otherwise.</returns>
        /// <param name="url">URL.</param>
        /// <param name="title">Title.</param>
        /// <param name="agreeText">Agree text.</param>
        /// <param name="needAgree">If set to <c>true</c> need agree.</param>
        private static bool ShowAgreement(string url, string title, string agreeText, bool needAgree = false)
        {
            var dialog = CDI.Resolve<IWebViewDialogService>();
            // Returns the dialog's result. With needAgree, true means the user agreed.
            return dialog.ShowWebAgreementDialog(new AgreementViewModel(dialog, url, title, agreeText, needAgree));
        }

        /// <summary>
        /// Gets the agreement info.
        /// </summary>
        /// <returns>The agreement info.</returns>
        /// <param name="uri">URI.</param>
        /// <typeparam name="TJson">The 1st type parameter.</typeparam>
        private static async Task<TJson> GetAgreementInfo<TJson>(string uri, IMessageDialogService message) where TJson : AgreementJson
        {
            // On a transport error, the HTTP error is mapped to an app error code, shown if a
            // service was given, and null is returned.
            var result = await HttpClientService.Instance.GetString(uri);
            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                message?.ShowError(result.Item1.GetAppErrorCode());
                return default(TJson);
            }

            var jsonResponse = CanvasAccessUtil.ParseResponseJson<TJson>(result.Item2);
            CanvasResult resultCode = jsonResponse.Item1;
            var info = jsonResponse.Item2;

            // A null payload shows the result-code error. A non-null payload is returned even when
            // the result code is not success.
            if (info == null)
            {
                message?.ShowError(CanvasWorkspaceError.GetError(resultCode));
            }
            return info;
        }

        /// <summary>
        /// Gets the terms conditions info.
        /// </summary>
        /// <returns>The terms conditions info.</returns>
        public async Task<TermsJson> GetTermsConditionsInfo()
        {
            // The field is replaced even on failure, which clears any earlier info.
            return terms = await GetAgreementInfo<TermsJson>(URLUtil.GetTermsConditionsUrl(), CDI.Resolve<IMessageDialogService>());
        }

        /// <summary>
        /// Gets the privacy policy info.
        /// </summary>
        /// <returns>The privacy policy info.</returns>
        public async Task<PrivacyPolicyJson> GetPrivacyPolicyInfo()
        {
            return privacy = await GetAgreementInfo<PrivacyPolicyJson>(URLUtil.GetPrivacyPolicyUrl(), CDI.Resolve<IMessageDialogService>());
        }

        /// <summary>
        /// Posts the agree terms conditions.
        /// </summary>
        /// <returns>The agree terms conditions.</returns>
        private async Task<bool> PostAgreeTermsConditions()
        {
            var parameters = new Dictionary<string, string>
            {
                { "terms_id", terms.LatestId }
            };

            var result = await HttpClientService.Instance.PostFormContent(URLUtil.GetAgreeTermsConditionsUrl(), parameters);
            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                return false;
            }

            var jsonResponse = CanvasAccessUtil.ParseResponseJson<object>(result.Item2);
            CanvasResult resultCode = jsonResponse.Item1;

            // The request counts as successful only when the transport succeeds and the server's
            // result code is SUCCESS.
            if (CanvasResult.SUCCESS != resultCode)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Posts the agree privacy policy.
        /// </summary>
        /// <returns>The agree privacy policy.</returns>
        private async Task<bool> PostAgreePrivacyPolicy()
        {
            var parameters = new Dictionary<string, string>{
            { "privacy_policy_id", privacy.LatestId }};

            var result = await HttpClientService.Instance.PostFormContent(URLUtil.GetAgreePrivacyPolicyUrl(), parameters);
            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                return false;
            }

            var jsonResponse = CanvasAccessUtil.ParseResponseJson<object>(result.Item2);
            CanvasResult resultCode = jsonResponse.Item1;

            if (CanvasResult.SUCCESS != resultCode)
            {
                return false;
            }
            return true;
        }
    }
}
