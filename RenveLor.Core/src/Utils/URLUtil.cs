/*
 * Builds the server and web page URLs the app uses. Server API URLs are the endpoint from
 * BCASEndpoint followed by a fixed path constant. The registration and account management URLs
 * instead come from a POST to the auth code API, whose JSON answer holds the address to open.
 * Help, support and news URLs come from localized resources or from IURLService resolved through
 * CDI. The news and release note pages add a language code from GetLangCodeForWebView. Failures in
 * the auth URL request are shown to the user through IMessageDialogService and end in an empty
 * result.
 */
using System;
using System.Collections.Generic;
using RenveLor.Core.Models;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using System.Threading.Tasks;

namespace RenveLor.Core.Utils
{
    /// <summary>
    /// URL管理ユーティリティクラス
    /// </summary>
    public class URLUtil
    {
        #region private/protected member
        /// <summary>
        /// An expression-bodied property, so the RENVELOR_SERVER_URL environment variable is read
        /// on every access, and a fixed default address is used when it is unset. Every path
        /// constant below begins with a slash, so the endpoint value should not end with one.
        /// </summary>
        private static string BCASEndpoint => Environment.GetEnvironmentVariable("RENVELOR_SERVER_URL") ?? "https://auth.service.example";
        /// <summary>
        /// Paths under /account/login serve sign-in, tokens and consent, and paths under
        /// /account/user serve user data, transfers and update checks; each is appended to
        /// BCASEndpoint by a getter below.
        /// </summary>
        private const string URIForAuthorize = "/account/login/apis/oidc/authorize/";
        private const string URIForRegister = "/account/login/register";
        private const string URIForOidcToken = "/account/login/apis/oidc/token";
        private const string URIForAuthByAccessCode = "/account/login/apis/auth/by-access-code";
        private const string URIForTermsId = "/account/login/apis/srvcon/terms_id";
        private const string URIForPrivacyId = "/account/login/apis/srvcon/privacy_policy_id";
        private const string URIForAgreeTerms = "/account/login/apis/srvcon/agree_terms";
        private const string URIForAgreePrivacy = "/account/login/apis/srvcon/agree_privacy_policy";
        private const string URIForAccessaryInfo = "/account/user/apis/users/accessory-info";
        private const string URIForAccountManagement = "/account/user/account/preference";
        private const string URIForAuthCode = "/account/login/apis/auth/code";
        private const string URIForTransfer = "/account/user/apis/transfer/data-transfer";
        private const string URIForTransferArtspira = "/account/user/apis/users/artspira-data/transfer";
        private const string URIForDownloadScanData = "/account/user/apis/transfer/download-scan-data";
        private const string URIForDownloadFCMData = "/account/user/apis/transfer/download-fcm-data";
        private const string URIForLatestFirmware = "/account/user/apis/update/check-firmware";
        private const string URIForLogout = "/account/login/apis/auth/logout";
        private const string URIForAppUpdateCheck = "/account/user/apis/update/check-cws";
        /// <summary>
        /// auth/code POST parameter keys
        /// </summary>
        public const string PostParameterClientID = "client_id";
        /// <summary>
        /// The client id, redirect uri, device uuid and OS region keys name the form fields that
        /// GetAuthUrl posts to the auth code API.
        /// </summary>
        public const string PostParameterDeviceUUID = "device_uuid";
        public const string PostParameterRedirectUri = "redirect_uri";
        public const string PostParameterTermsId = "terms_id";
        public const string PostParameterPrivacyPolicyId = "privacy_policy_id";
        public const string PostParameterOsRegion = "os_region";
        public static string PostParameterMachineNumber = "MachineNo";
        public static string PostParameterMachineVersion = "MachineVersion";
        public static string PostParameterMachineSpec = "Spec";
        public static string PostParameterMachineGrade = "Grade";

        /// <summary>
        /// 多言語化対応されていないページへのURL(WebView)に付与する言語コードのデフォルト（IETF BCP-47）
        /// </summary>
        private const string DefaultLangCode = "en";
        #endregion


        #region public method
        /// <summary>
        /// Account認可用URLを取得します。
        /// </summary>
        /// <returns>Account認可用URL</returns>
        public static string GetAuthorizationUrl()
        {
            // Plain concatenation: no separator is added or removed between the endpoint and the
            // path.
            return BCASEndpoint + URIForAuthorize;
        }

        /// <summary>
        /// Account 新規登録用URLを取得します。
        /// </summary>
        /// <returns>Account 新規登録用URLを</returns>
        public static async Task<string> GetRegisterUrl()
        {
            // Awaits GetAuthUrl with the register page path as the redirect uri; an empty string
            // comes back when the request or the parsing fails.
            return await GetAuthUrl(URIForRegister);
        }

        /// <summary>
        /// OIDCトークン取得用のURLを取得します。
        /// </summary>
        /// <returns>OIDCトークン取得用URL</returns>
        public static string GetOidcTokenUrl()
        {
            return BCASEndpoint + URIForOidcToken;
        }

        /// <summary>
        /// 認証サーバの認可コード 取得URLを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetAuthCodeUrl()
        {
            return BCASEndpoint + URIForAuthCode;
        }

        /// <summary>
        /// 最新の利用規約取得用URLを取得します。
        /// </summary>
        /// <returns>最新の利用規約取得用URL</returns>
        public static string GetTermsConditionsUrl()
        {
            return BCASEndpoint + URIForTermsId;
        }

        /// <summary>
        /// 最新のプライバシーポリシー取得用URLを取得します。
        /// </summary>
        /// <returns>最新のプライバシーポリシー取得用URL</returns>
        public static string GetPrivacyPolicyUrl()
        {
            return BCASEndpoint + URIForPrivacyId;
        }

        /// <summary>
        /// 取得した利用規約への同意用URLを取得します。
        /// </summary>
        /// <returns>取得した利用規約への同意用URL</returns>
        public static string GetAgreeTermsConditionsUrl()
        {
            return BCASEndpoint + URIForAgreeTerms;
        }

        /// <summary>
        /// 取得したプライバシーポリシーへの同意用URLを取得します。
        /// </summary>
        /// <returns>取得したプライバシーポリシーへの同意用URL</returns>
        public static string GetAgreePrivacyPolicyUrl()
        {
            return BCASEndpoint + URIForAgreePrivacy;
        }

        /// <summary>
        /// アカウント管理URLを取得します。
        /// </summary>
        /// <returns>アカウント管理URL</returns>
        public static async Task<string> GetAccountManagementURL()
        {
            // Same flow as GetRegisterUrl, with the account preference page path as the redirect
            // uri.
            return await GetAuthUrl(URIForAccountManagement);
        }

        /// <summary>
        /// Shared by GetRegisterUrl and GetAccountManagementURL. It posts a form to the auth code
        /// URL and returns the AuthUrl field of the JSON answer.
        /// </summary>
        private static async Task<string> GetAuthUrl(string redirectUri)
        {
            string pathLogin = GetAuthCodeUrl();
            // The client id comes from the environment service, resolved through CDI on each call.
            string clientId = CDI.Resolve<IApplicationEnvironmentService>().GetCliendId();

            // The redirect uri sent is the bare path passed in, not a full URL. The device UUID
            // comes from DeviceUUIDSettingManager, and the region is the two-letter ISO code of
            // the current region, for example "JP".
            var (errorKind, response) = await HttpClientService.Instance.PostFormContent(
                pathLogin,
                new Dictionary<string, string>
                {
                    {PostParameterClientID, clientId },
                    {PostParameterRedirectUri, redirectUri },
                    {PostParameterDeviceUUID, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID },
                    {PostParameterOsRegion, System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName }
                },
                20
            );
            // Any transport result other than HEK_SUCCESS is mapped to an app error code and shown
            // in an error dialog before the method returns an empty string, so the caller gets no
            // URL.
            if (errorKind != HttpErrorKind.HEK_SUCCESS)
            {
                CDI.Resolve<IMessageDialogService>().ShowError(errorKind.GetAppErrorCode());
                return "";
            }

            // Parsing has its own error path: a result other than CanvasResult.SUCCESS is
            // converted with CanvasWorkspaceError.GetError and shown, again ending in an empty
            // string.
            var (errorCode, authUrlJson) = CanvasAccessUtil.ParseResponseJson<AuthUrlJson>(response);
            if (errorCode == CanvasResult.SUCCESS)
            {
                return authUrlJson.AuthUrl;
            }
            CDI.Resolve<IMessageDialogService>().ShowError(CanvasWorkspaceError.GetError(errorCode));
            return "";
        }

        /// <summary>
        /// サポートWebページURLを取得します。
        /// </summary>
        /// <returns>サポートWebページURL</returns>
        public static string GetSupportURL()
        {
            return RenveLor.Resources.Strings.Resources.URL_SUPPORT;
        }

        /// <summary>
        /// 操作ガイド動画URLを取得します。
        /// </summary>
        /// <returns>操作ガイド動画URL</returns>
        public static string GetVideoTutorialURL()
        {
            return RenveLor.Resources.Strings.Resources.URL_VIDEO_TUTORIAL;
        }

        /// <summary>
        /// 指定種別のヘルプURLを取得します。
        /// </summary>
        /// <returns>ヘルプURL</returns>
        public static string GetHelpURL(HelpURLType type)
        {
            // Resolved before the switch, so IURLService must be registered with CDI even for the
            // types answered from resources.
            IURLService urlService = CDI.Resolve<IURLService>();
            switch (type)
            {
                case HelpURLType.QRG:
                    return urlService.GetURLForQRG();
                case HelpURLType.VideoTutorial:
                    return GetVideoTutorialURL();
                case HelpURLType.Rhinestone:
                    return urlService.GetURLForHelpRhinestone();
                case HelpURLType.Sticker:
                    return urlService.GetURLForHelpSticker();
                case HelpURLType.EIT:
                    return urlService.GetURLForHelpEIT();
                case HelpURLType.RollFeeder:
                    return urlService.GetURLForHelpRollFeeder();
                case HelpURLType.Perforating:
                    return urlService.GetURLForHelpPerforating();
                case HelpURLType.PrintToCut:
                    return urlService.GetURLForHelpPrintToCut();
                case HelpURLType.VBK:
                    return urlService.GetURLForHelpVBK();
                // Any type not listed above falls back to the support page URL.
                default:
                    return GetSupportURL();
            }
        }

        /// <summary>
        /// データ移行ガイドページURLを取得します。
        /// </summary>
        /// <returns>データ移行ガイドページURL</returns>
        public static string GetTransferGuideURL()
        {
            return RenveLor.Resources.Strings.Resources.URL_TRANSFER_GUIDE;
        }

        /// <summary>
        /// リリースノートURLを取得します。
        /// </summary>
        /// <returns>リリースノートURL</returns>
        public static string GetReleaseNoteURL()
        {
            // No slash is inserted after the news base URL, so it must already end with one. With
            // a base B and language "ja", the result is B followed by
            // "releasenote/releasenote_ja.html".
            return $"{CDI.Resolve<IURLService>().GetURLForNews()}releasenote/releasenote_{GetLangCodeForWebView()}.html";
        }

        /// <summary>
        /// ニュース一覧データURLを取得します。
        /// </summary>
        /// <returns>ニュース一覧データURL</returns>
        public static string GetNewsDataURL()
        {
            return $"{CDI.Resolve<IURLService>().GetURLForNews()}news/news.json";
        }

        /// <summary>
        /// ニュースURLを取得します。
        /// </summary>
        /// <returns>ニュースURL</returns>
        public static string GetNewsViewURL()
        {
            // The page id comes from NewsDataManager.CurrentDisplayId, so that value must be set
            // before this call. With id 12 and language "fr", the part after the base is
            // "news/12/fr.html".
            return $"{CDI.Resolve<IURLService>().GetURLForNews()}news/{NewsDataManager.Instance.CurrentDisplayId}/{GetLangCodeForWebView()}.html";
        }

        /// <summary>
        /// 認可サーバ アクセスコードクレームAPI用URLを取得します。
        /// </summary>
        /// <returns>認可サーバ アクセスコードクレームAPI用URL</returns>
        public static string GetAuthByAccessCodeURL()
        {
            return BCASEndpoint + URIForAuthByAccessCode;
        }

        /// <summary>
        /// 認証サーバ アクセサリ情報取得用API用URLを取得します。
        /// </summary>
        /// <returns>認証サーバ アクセサリ情報取得用API用URL</returns>
        public static string GetAccessaryInfoURL()
        {
            return BCASEndpoint + URIForAccessaryInfo;
        }

        /// <summary>
        /// 認証サーバに対してログアウトを依頼するAPI用URLを取得します。
        /// </summary>
        /// <returns>認証サーバ ログアウト依頼API用URL</returns>
        public static string GetLogoutURL()
        {
            return BCASEndpoint + URIForLogout;
        }

        /// <summary>
        /// 認可サーバのルートURLを取得します。
        /// </summary>
        /// <returns>認可サーバ ルートURL</returns>
        public static string GetAuthRootURL()
        {
            // Returns the endpoint alone, with the same environment variable fallback as every
            // other getter.
            return URLUtil.BCASEndpoint;
        }

        /// <summary> データ移行API用の URLを取得する</summary>
        /// <returns>データ移行API用のURL</returns>
        public static string GetTransferURL()
        {
            return BCASEndpoint + URIForTransfer;
        }

        /// <summary> Artspiraデータ移行API用の URLを取得する</summary>
        /// <returns>Artspiraデータ移行API用のURL</returns>
        public static string GetTransferArtspiraURL()
        {
            return BCASEndpoint + URIForTransferArtspira;
        }

        /// <summary>
        /// データ移行用 スキャンデータダウンロード API用URLを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetDownloadScanDataURL()
        {
            return BCASEndpoint + URIForDownloadScanData;
        }

        /// <summary>
        /// データ移行用 FCMデータダウンロード API用URLを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetDownloadFCMDataURL()
        {
            return BCASEndpoint + URIForDownloadFCMData;
        }

        /// <summary>
        /// 最新のファームウエアURLを取得する
        /// </summary>
        /// <returns>ファームウエアURL</returns>
        public static string GetLatestFirmwareURL()
        {
            return BCASEndpoint + URIForLatestFirmware;
        }

        /// <summary>
        /// CanvasWorkspaceのアップデートチェックURLを取得する
        /// </summary>
        /// <returns>Canvas Workspaceアップデートチェック画面のURL</returns>
        public static string GetAppUpdateCheckURL()
        {
            return BCASEndpoint + URIForAppUpdateCheck;
        }

        /// <summary>
        /// WebViewで表示するページに付与するロケールコードを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetLangCodeForWebView()
        {
            try
            {
                // An empty language code and any exception from LanguageManager both fall back to
                // "en", so callers always get a non-empty code.
                string langCode = LanguageManager.GetCurrentLanguage();
                if (string.IsNullOrEmpty(langCode)) return DefaultLangCode;
                return langCode;
            }
            catch
            {
                return DefaultLangCode;
            }
        }
        #endregion
    }
}
