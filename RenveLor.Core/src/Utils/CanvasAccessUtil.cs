/*
 * Handles the sign-in and update steps run at startup, and the later calls that fetch accessory
 * activation, data files and firmware. Authenticate calls tryLogin, which either reuses a saved
 * encrypted access code whose last successful authentication is at most seven days old, or clears
 * the stored auth and shows the login UI. Only a SUCCESS result goes on to tryUpdate, which
 * repeats checkUpdate and downloadInstaller for as long as the user picks retry. State is shared
 * through public static fields (AccessCode, OneTimeCanvasID, IsOfflineLaunch and the Activated*
 * flags) and through ApplicationSettingManager settings, which are saved after each change. Server
 * replies are JSON or XML envelopes whose error codes are turned into CanvasResult through
 * error_codes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using RenveLor.Core.Models;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using RenveLor.Resources.Strings;

namespace RenveLor.Core.Utils
{
    /// <summary>
    /// Static-only helper. Every member is static, so its fields act as process-wide login state
    /// that any caller can read or overwrite.
    /// </summary>
    public class CanvasAccessUtil
    {
        /// <summary>
        /// Result of one installer download attempt. SUCCESS is set only after the installer has
        /// been launched, and RETRY or CANCEL come from the buttons of the failure dialog.
        /// </summary>
        public enum AppDownloadResult
        {
            SUCCESS = 0,
            RETRY,
            CANCEL
        }

        /// <summary>
        /// Still used as the return type of tryLogin and loginWithAccessCode. In Authenticate,
        /// SUCCESS leads to the update check, NETWORK_ERROR lets startup go on offline, and
        /// AUTH_ERROR makes Authenticate return false.
        /// </summary>
        [Obsolete]
        public enum CanvasConnectResultTypes
        {
            SUCCESS = 0,
            AUTH_ERROR,
            NETWORK_ERROR,
        }

        /// <summary>
        /// Outcome of one update check. RETRY and ERROR are set only by the retry and cancel
        /// buttons of the dialog in checkUpdate, and tryUpdate keeps calling checkUpdate while the
        /// result is RETRY.
        /// </summary>
        private enum CanvasUpdateResultTypes
        {
            NO_UPDATE = 0,
            MANDATORY_UPDATE,
            ARBITRARY_UPDATE,
            RETRY,
            ERROR
        }

        /// <summary>
        /// Resolved from CDI on every access and never cached, so it always reflects the current
        /// registration.
        /// </summary>
        private static IIndicatorDialogService indicator
        {
            get
            {
                return CDI.Resolve<IIndicatorDialogService>();
            }
        }

        private static IMessageDialogService message
        {
            get
            {
                return CDI.Resolve<IMessageDialogService>();
            }
        }

        /// <summary>
        /// OneTimeCanvasID is filled only when a user signs in without asking to save credentials.
        /// AccessCode holds the plain access code in memory, and deleteAuthSetting resets it to an
        /// empty string.
        /// </summary>
        public static string OneTimeCanvasID = "";
        public static string AccessCode = "";
        /// <summary>
        /// Set by Authenticate whenever tryLogin does not return SUCCESS, including AUTH_ERROR, not
        /// only network failures.
        /// </summary>
        public static bool IsOfflineLaunch = false;


        /// <summary>
        /// Stone
        /// </summary>
        public static bool ActivatedRhinestone = false;

        /// <summary>
        /// 編集カット
        /// </summary>
        public static bool ActivatedEIT = false;

        /// <summary>
        /// ロール給紙
        /// </summary>
        public static bool ActivatedRollFeeder = false;

        /// <summary>
        /// シール
        /// </summary>
        public static bool ActivatedSticker = false;

        /// <summary>
        /// ハンコ
        /// </summary>
        public static bool ActivatedStamp = false;

        /// <summary>
        /// ライン押し
        /// </summary>
        public static bool ActivatedLineEmbossing = false;

        /// <summary>
        /// 面押し
        /// </summary>
        public static bool ActivatedRegionEmbossing = false;

        /// <summary>
        /// Foiling
        /// </summary>
        public static bool ActivatedFoiling = false;

        /// <summary>
        /// Perforating
        /// </summary>
        public static bool ActivatedPerforating = false;

        /// <summary>
        /// PrintToCut
        /// </summary>
        public static bool ActivatedPrintToCut = false;

        /// <summary>
        /// ScanNCutLink
        /// </summary>
        public static bool ActivatedScanNCutLink = false;

        /// <summary>
        /// VinylBlade
        /// </summary>
        public static bool ActivatedVinylBlade = false;

        /// <summary>
        /// Maps server error code strings to CanvasResult values. A code missing from this table
        /// makes the indexer throw KeyNotFoundException: ParseResponseJson catches this and returns
        /// ERROR_UNKNOWN, while ParseResponse lets it reach the caller.
        /// </summary>
        static Dictionary<string, CanvasResult> error_codes = new Dictionary<string, CanvasResult>()
        {
            { "E001",       CanvasResult.E001_AUTH },
            { "E002",       CanvasResult.E002_WRONG_CODE },
            { "E003",       CanvasResult.E003_EXPIRED },
            { "E004",       CanvasResult.E004_ALREADY_LOGOUT },
            { "E011",       CanvasResult.E011_REQUEST_HEADER },
            { "E012",       CanvasResult.E012_REQUEST_PARAMETER },
            { "E021",       CanvasResult.E021_INVALID_FILE },
            { "E022",       CanvasResult.E022_SNCONLINE_NOT_REGISTERED },
            { "E023",       CanvasResult.E023_SCANDATA_NOT_EXIST },
            { "E024",       CanvasResult.E024_CACHEDATA_NOT_EXIST },
            { "E999",       CanvasResult.E999_MAINTENANCE},
        };


        /// <summary>
        /// Startup entry point that returns whether the app may continue. Traces: SUCCESS returns
        /// whatever tryUpdate returns; NETWORK_ERROR returns true with IsOfflineLaunch set;
        /// AUTH_ERROR returns false and also sets IsOfflineLaunch.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> Authenticate()
        {
            var login_ret = await tryLogin();
            // Starts as true for every result except AUTH_ERROR, so a network failure still lets
            // the app start.
            var ret = CanvasConnectResultTypes.AUTH_ERROR != login_ret;
            if (CanvasConnectResultTypes.SUCCESS == login_ret)
            {
                ret = await tryUpdate();
            }
            else
            {
                IsOfflineLaunch = true;
            }
            return ret;
        }

        /// <summary>
        /// Tries a silent login with the stored access code first and falls back to the interactive
        /// login UI. It always sends the sign-in interval and language events before returning.
        /// </summary>
        private static async System.Threading.Tasks.Task<CanvasConnectResultTypes> tryLogin()
        {
            // Defaults to AUTH_ERROR so that skipping the access-code path falls straight into the
            // interactive login below.
            CanvasConnectResultTypes login_ret = CanvasConnectResultTypes.AUTH_ERROR;
            var gaService = CDI.Resolve<IGoogleAnalyticsService>();

            // Read before anything is cleared, because deleteAuthSetting below empties
            // LastAuthDate and would turn this value into "-".
            string lastLogin = getTermFromLastLogin();

            // The stored code counts only if it is non-empty and isWithinLimit confirms the last
            // authentication was at most seven days ago.
            bool isAccessCodeAvailable = !string.IsNullOrEmpty(ApplicationSettingManager.Instance.Setting.AccessCode) && isWithinLimit();

            if (isAccessCodeAvailable)
            {
                //  SNC001-980対策
                //  既にアクセスコードを使った認証に成功している場合には、
                //  仮想端末のアクセスキーを止めることによって入力欄に触れてしまうリスクを下げる
                login_ret = await System.Threading.Tasks.Task.Run(() => loginWithAccessCode());

                gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Splash, GoogleAnalyticsConsts.GAAction_Signin, "");
            }
            else
            {
                // Without a usable stored code, agreement info is refreshed here, ahead of the
                // login UI, instead of inside loginWithAccessCode.
                await AgreementManager.Instance.UpdateAgreementsInfoWithoutCheck();
            }

            // NETWORK_ERROR from the silent login skips this block, so no login dialog appears and
            // Authenticate goes on offline with the stored settings left in place.
            if (!isAccessCodeAvailable || login_ret == CanvasConnectResultTypes.AUTH_ERROR)
            {
                // Stored auth data is wiped before prompting, so a stale code, auth date or
                // activation setting cannot outlive a failed or expired login.
                await deleteAuthSetting();

                bool result = await CDI.Resolve<ILoginService>().ShowLogin();
                //  Set dimension 1 regardless isAccessCodeAvailable or not.
                gaService.SetCustomDimension(1, ApplicationSettingManager.Instance.Setting.CanvasUser);
                // The login dialog only reports success or failure, so it never produces
                // NETWORK_ERROR.
                login_ret = result ? CanvasConnectResultTypes.SUCCESS : CanvasConnectResultTypes.AUTH_ERROR;
            }

            // lastLogin is either "-" or a whole-day count such as "3days ".
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Splash, GoogleAnalyticsConsts.GAAction_SigninInterval, lastLogin);
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Splash, GoogleAnalyticsConsts.GAAction_Language, ApplicationSettingManager.Instance.Setting.Language);

            return login_ret;
        }

        /// <summary>
        /// Silent login from the stored code. Steps: decrypt the code, authenticate the device,
        /// refresh the agreements, fetch accessory activation, then save the auth date and
        /// activation info and load the flags. A transport failure at the auth or accessory step
        /// gives NETWORK_ERROR. A bad reply or declined agreements gives AUTH_ERROR.
        /// </summary>
        private static async System.Threading.Tasks.Task<CanvasConnectResultTypes> loginWithAccessCode()
        {
            // サイレント起動で使うので、UIスレッドで直接走らせる必要がある
            var protectedDataService = CDI.Resolve<IProtectedDataService>();
            CDI.Resolve<ILoginService>().UpdateSplashStatusLabel(Resources.Strings.Resources.MESSAGE_WAITING_AUTH);
            // The decryption key material is the device UUID joined with CanvasUser. It must match
            // the pair used when the code was encrypted in updateAuthInfo, so CanvasUser must not
            // change between saving and reading.
            AccessCode = protectedDataService.GetDecryptedString(ProtectedDataType.KIND_ACCESS_CODE, ApplicationSettingManager.Instance.Setting.AccessCode,
                DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + ApplicationSettingManager.Instance.Setting.CanvasUser);
            System.Diagnostics.Debug.WriteLine("loginWithAccessCode");
            var appEnv = CDI.Resolve<IApplicationEnvironmentService>();
            // Only device_uuid is posted, with a timeout argument of 20. The reply is checked
            // below first for transport success and then for the envelope's success flag.
            var result = await HttpClientService.Instance.PostFormContent(URLUtil.GetAuthByAccessCodeURL(), new Dictionary<string, string>()
                {
                    { "device_uuid", DeviceUUIDSettingManager.Instance.Setting.DeviceUUID },
                }, 20);

            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                System.Diagnostics.Debug.WriteLine("URLUtil.GetAuthByAccessCodeURL AUTH_ERROR_NETWORK" + result.Item2);
                // ログアウト含め未実装なのでログアウトエラーをここで返すことは無い
                return CanvasConnectResultTypes.NETWORK_ERROR;
            }

            // Only the parse result is used here. Any envelope failure, including an unparseable
            // body, is treated as an authentication failure.
            var (parseResult, data) = ParseResponseJson<AuthByCodeJson>(result.Item2);
            if (parseResult != CanvasResult.SUCCESS)
            {

                System.Diagnostics.Debug.WriteLine("URLUtil.ParseResponseJson (result.Item2) AUTH_ERROR" + result.Item2);
                return CanvasConnectResultTypes.AUTH_ERROR;
            }

            //利用規約の改定があるかどうかのチェック
            await AgreementManager.Instance.UpdateAgreementsInfo();
            // Declining revised agreements returns AUTH_ERROR, which in tryLogin clears the stored
            // auth and opens the login UI.
            if (!AgreementManager.Instance.ShowAgreements(true))
            {
                return CanvasConnectResultTypes.AUTH_ERROR;
            }

            // 情報が取れない場合
            var activate_err = await GetAccessaryInfo(AccessCode);
            // A transport failure here is reported as NETWORK_ERROR even though device
            // authentication already succeeded, so startup continues offline.
            if (activate_err.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                System.Diagnostics.Debug.WriteLine("GetAccessaryInfo NETWORK_ERROR" + (int)activate_err.Item1);
                return CanvasConnectResultTypes.NETWORK_ERROR;
            }
            if (activate_err.Item2 != CanvasResult.SUCCESS)
            {
                System.Diagnostics.Debug.WriteLine("GetAccessaryInfo AUTH_ERROR" + activate_err.Item2);
                return CanvasConnectResultTypes.AUTH_ERROR;
            }
            // Writing a fresh auth date restarts the seven-day window that isWithinLimit checks on
            // the next launch.
            await updateAuthDate(protectedDataService, ApplicationSettingManager.Instance.Setting.CanvasUser);
            await updateAccessaryInfo(protectedDataService, activate_err.Item3, ApplicationSettingManager.Instance.Setting.CanvasUser);

            // Flags are reloaded from the settings that were just saved, not taken directly from
            // the response.
            SetActivateInfo(ApplicationSettingManager.Instance.GetAccessaryActivationInfo(protectedDataService));
            return CanvasConnectResultTypes.SUCCESS;
        }

        /// <summary>
        /// Completes an OpenID sign-in from the raw HTTP result. Each failure shows its own error
        /// dialog and returns false. On success it stores the access code and activation flags, and
        /// persists them only when isSaveRequested is true.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> LoginWithOIDC(Tuple<HttpErrorKind, string> result, bool isSaveRequested)
        {
            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                message.ShowError(result.Item1.GetAppErrorCode(), GoogleAnalyticsConsts.GACategory_PC_Login);
                return false;
            }

            var (parseResult, data) = ParseResponseJson<AuthByOpenIdJson>(result.Item2);

            if (parseResult != CanvasResult.SUCCESS)
            {
                // ERROR_UNKNOWN covers bodies that could not be parsed or mapped, and is shown as
                // E00011. Any mapped server code is converted through
                // CanvasWorkspaceError.GetError.
                if(parseResult == CanvasResult.ERROR_UNKNOWN)
                {
                    message.ShowError(ErrorCode.E00011, GoogleAnalyticsConsts.GACategory_PC_Login);
                }
                else
                {
                    message.ShowError(CanvasWorkspaceError.GetError(parseResult), GoogleAnalyticsConsts.GACategory_PC_Login);
                }

                return false;
            }
            // AccessCode is assigned before HttpClientService.UpdateAccessCode is called, and the
            // requests below run after both.
            AccessCode = data.AccessCode;
            HttpClientService.Instance.UpdateAccessCode();

            //利用規約の改定があるかどうかのチェック
            indicator.Show(Resources.Strings.Resources.MESSAGE_WAITING_AUTH, AgreementManager.Instance.UpdateAgreementsInfo);
            if (!AgreementManager.Instance.ShowAgreements(data.CompletedSignup))
            {
                return false;
            }

            string user_id = data.UserName;
            // When the account has not completed signup, the web registration dialog runs and its
            // returned string becomes the user id. An empty string, such as one from a missing
            // registration URL, ends the login below.
            if (!data.CompletedSignup)
            {
                user_id = Register();
            }

            if (string.IsNullOrEmpty(user_id))
            {
                return false;
            }

            // fcm_tokenの取得
            var resultGetAccessaryInfo = indicator.Show(Resources.Strings.Resources.MESSAGE_WAITING_AUTH, async () =>
            {
                return await GetAccessaryInfo(data.AccessCode);
            });

            if (resultGetAccessaryInfo == null)
            {
                return false;
            }

            if (resultGetAccessaryInfo.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                message.ShowError(resultGetAccessaryInfo.Item1.GetAppErrorCode(), GoogleAnalyticsConsts.GACategory_PC_Login);
                return false;
            }

            // Any server-level failure is shown as the generic E00011, whatever code the server
            // sent.
            if (resultGetAccessaryInfo.Item2 != CanvasResult.SUCCESS)
            {
                message.ShowError(ErrorCode.E00011, GoogleAnalyticsConsts.GACategory_PC_Login);
                return false;
            }

            // Saving writes the encrypted code under user_id first (updateAuthInfo also sets
            // CanvasUser), then the activation info and the auth date. These are what tryLogin
            // needs for a silent login on the next start.
            if (isSaveRequested) {
                var protectedDataService = CDI.Resolve<IProtectedDataService>();
                await updateAuthInfo(protectedDataService, data, user_id);
                await updateAccessaryInfo(protectedDataService, resultGetAccessaryInfo.Item3, user_id);
                await updateAuthDate(protectedDataService, user_id);
            } else {
                OneTimeCanvasID = user_id;
                // DeleteAllSetting clears CanvasUser, every stored auth value and the static
                // AccessCode, which is why AccessCode is assigned again right after this call.
                await DeleteAllSetting();

                //  SNC001-980対策
                //  仮想端末のアクセスキーを止めるために保持を行う
                AccessCode = data.AccessCode;
            }

            // The in-memory flags are set in both branches, so features work for this session even
            // when nothing was saved.
            SetActivateInfo(resultGetAccessaryInfo.Item3);
            // SaveAuthInfo records the choice, and CheckAccessaryInfo reads it later to decide
            // whether refreshed activation info is persisted.
            await updateSaveAuthInfo(isSaveRequested);

            return true;
        }

        /// <summary>
        /// Fetches the registration URL behind the wait indicator, then shows it in a web dialog.
        /// It returns "" when no URL came back, otherwise the string the dialog returns, which the
        /// caller uses as the user id.
        /// </summary>
        private static string Register()
        {

            string url = indicator.Show(Resources.Strings.Resources.MESSAGE_WAITING_AUTH, URLUtil.GetRegisterUrl);
            if (string.IsNullOrEmpty(url))
            {
                return "";
            }

            {
                var dialog = CDI.Resolve<IWebViewDialogService>();
                return dialog.ShowWebRegisterDialog(new WebLoginViewModel(dialog, url, null));
            }

        }

        /// <summary>
        /// Posts the device UUID to the accessory info endpoint. Traces: transport failure gives
        /// (kind, ERROR_UNKNOWN, null); envelope failure gives (HEK_SUCCESS, mapped code, null);
        /// success gives (HEK_SUCCESS, SUCCESS, info built from the data).
        /// </summary>
        private static async System.Threading.Tasks.Task<Tuple<HttpErrorKind, CanvasResult, AccessaryActivationInfo>> GetAccessaryInfo(string accessCode)
        {
            var result = await HttpClientService.Instance.PostFormContent(URLUtil.GetAccessaryInfoURL(), new Dictionary<string, string>()
                {
                    { "device_uuid", DeviceUUIDSettingManager.Instance.Setting.DeviceUUID },
                }, 20);

            AccessaryActivationInfo activationInfo = null;
            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                return Tuple.Create(result.Item1, CanvasResult.ERROR_UNKNOWN, activationInfo);
            }

            var (parseResult, data) = ParseResponseJson<AccessaryInfoJson>(result.Item2);

            if (parseResult != CanvasResult.SUCCESS)
            {
                // result.Item1 is HEK_SUCCESS at this point, so callers must check Item2 to notice
                // the failure.
                return Tuple.Create(result.Item1, parseResult, activationInfo);
            }

            activationInfo = new AccessaryActivationInfo(data);

            return Tuple.Create(HttpErrorKind.HEK_SUCCESS, CanvasResult.SUCCESS, activationInfo);

        }

        /// <summary>
        /// True only when the decrypted last auth date parses and now is no later than that date
        /// plus seven days. An auth 6.9 days ago passes, 7.1 days ago fails, and an empty or
        /// unparseable date fails.
        /// </summary>
        private static bool isWithinLimit()
        {
            if (string.IsNullOrEmpty(ApplicationSettingManager.Instance.Setting.LastAuthDate))
            {
                return false;
            }
            // The date was written by updateAuthDate with DateTime.ToString() and is read back
            // with DateTime.TryParse, so the round trip depends on both using the same culture
            // format.
            if (DateTime.TryParse(CDI.Resolve<IProtectedDataService>().GetDecryptedString(ProtectedDataType.KIND_LAST_AUTH_DATE,
                ApplicationSettingManager.Instance.Setting.LastAuthDate, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + ApplicationSettingManager.Instance.Setting.CanvasUser), out DateTime last)
            )
            {
                DateTime now = DateTime.UtcNow;
                if (now <= last.AddDays(7))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the sign-in interval label for analytics from the same encrypted date that
        /// isWithinLimit reads.
        /// </summary>
        private static string getTermFromLastLogin()
        {
            if (string.IsNullOrEmpty(ApplicationSettingManager.Instance.Setting.LastAuthDate))
            {
                return "-";
            }

            if (DateTime.TryParse(CDI.Resolve<IProtectedDataService>().GetDecryptedString(ProtectedDataType.KIND_LAST_AUTH_DATE,
                ApplicationSettingManager.Instance.Setting.LastAuthDate, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + ApplicationSettingManager.Instance.Setting.CanvasUser), out DateTime last)
            )
            {
                DateTime now = DateTime.UtcNow;
                TimeSpan span = now - last;
                // Whole days are floored. A gap of 2.9 days becomes "2days ", and a date slightly
                // in the future gives a negative value such as "-1days ".
                double days = Math.Floor(span.TotalDays);
                return days.ToString() + "days ";
            }

            return "-";
        }

        /// <summary>
        /// Returns true when startup may continue. Traces: no update gives true; a cancelled check
        /// gives false; an accepted and downloaded update launches the installer and returns false.
        /// A declined or failed optional update gives true, and a declined or failed mandatory
        /// update shows E00010 and returns false.
        /// </summary>
        private static async System.Threading.Tasks.Task<bool> tryUpdate()
        {
            var loginService = CDI.Resolve<ILoginService>();
            var gaService = CDI.Resolve<IGoogleAnalyticsService>();

            var return_value = false;
            var update = CanvasUpdateResultTypes.RETRY;
            Tuple<CanvasUpdateResultTypes, AppFile> updateInfo = null;
            // Loops only while the user picks retry in checkUpdate's error dialog, so there is no
            // fixed attempt limit.
            while (update == CanvasUpdateResultTypes.RETRY)
            {
                updateInfo = await checkUpdate();
                update = updateInfo.Item1;
            }
            switch (update)
            {
                case CanvasUpdateResultTypes.NO_UPDATE:
                    return true;

                case CanvasUpdateResultTypes.ARBITRARY_UPDATE:
                case CanvasUpdateResultTypes.MANDATORY_UPDATE:
                    break;

                // ERROR, set by the cancel button, lands here and returns false.
                default:
                    return return_value;
            }

            var do_update = await confirmUpdateAsync(update);
            if (do_update)
            {
                gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_SoftwareUpdate, GoogleAnalyticsConsts.GAAction_Update, "");
                loginService.UpdateSplashStatusLabel(Resources.Strings.Resources.LABEL_WAIT_SOFT_DONLOAD);
                var download_result = AppDownloadResult.RETRY;
                // Each failed download shows a retry dialog, and the loop ends only on SUCCESS or
                // CANCEL.
                while (download_result == AppDownloadResult.RETRY)
                {
                    download_result = await downloadInstaller(updateInfo.Item2);
                }

                // After this line do_update is true only when the installer was downloaded and
                // launched.
                do_update = download_result == AppDownloadResult.SUCCESS;
            }

            if (!do_update)
            {
                // A launched installer also leaves return_value false, so only a skipped optional
                // update lets startup continue.
                if (update == CanvasUpdateResultTypes.MANDATORY_UPDATE)
                {
                    message.ShowError(ErrorCode.E00010, GoogleAnalyticsConsts.GACategory_PC_SoftwareUpdate);
                }
                else
                {
                    return_value = true;
                }
            }

            return return_value;
        }

        /// <summary>
        /// Decides the update type from the server's AppFile. The minimum version is checked before
        /// the latest version, so a build below minversion is always MANDATORY_UPDATE.
        /// </summary>
        private static async System.Threading.Tasks.Task<Tuple<CanvasUpdateResultTypes, AppFile>> checkUpdate()
        {
            CanvasUpdateResultTypes return_val = CanvasUpdateResultTypes.NO_UPDATE;

            CDI.Resolve<ILoginService>().UpdateSplashStatusLabel(Resources.Strings.Resources.LABEL_WAIT_CHECK_UPDATE);
            var result = await checkServerAppVersionWithNoIndicator();
            // Item2 is null both after a transport failure and when parseAppFile found no entry
            // for this architecture, and either case shows the retry dialog.
            if (result.Item2 != null)
            {
                var isMandatoryUpdateAvailable = VersionUtil.IsMandatoryUpdateAvailable(result.Item2.minversion);
                if (isMandatoryUpdateAvailable)
                {
                    return_val = CanvasUpdateResultTypes.MANDATORY_UPDATE;
                }
                else
                {
                    var isNewerUpdateAvailable = VersionUtil.IsNewerUpdaterAvailable(result.Item2.version);
                    if (isNewerUpdateAvailable)
                    {
                        return_val = CanvasUpdateResultTypes.ARBITRARY_UPDATE;
                    }
                    else
                    {
                        return_val = CanvasUpdateResultTypes.NO_UPDATE;
                    }
                }
            }
            else
            {
                // The button callbacks write return_val, which is read after message.Show returns.
                // If neither callback has run by then, it stays NO_UPDATE.
                var buttons = new List<MessageDialogButton>
                {
                    new MessageDialogButton(Resources.Strings.Resources.BUTTON_TITLE_RETRY, () => { return_val = CanvasUpdateResultTypes.RETRY; }, ButtonStyle.Postive),
                    new MessageDialogButton(Resources.Strings.Resources.BUTTON_TITLE_CANCEL, () => { return_val = CanvasUpdateResultTypes.ERROR; }, ButtonStyle.Normal),
                };

                message.Show(
                    new MessageData(MessageDialogType.Error,
                        Resources.Strings.Resources.MESSAGE_TITLE_ERROR,
                        Resources.Strings.Resources.MESSAGE_BODY_E00009,
                        buttons));
                CDI.Resolve<IGoogleAnalyticsService>().TrackError(GoogleAnalyticsConsts.GACategory_PC_SoftwareUpdate, ErrorCode.E00009);
            }

            // On the dialog path the returned AppFile is null. tryUpdate only uses it after an
            // update type has been chosen.
            return Tuple.Create(return_val, result.Item2);
        }

        /// <summary>
        /// Runs the update-check request on a thread-pool task, posting the platform identifier as
        /// "os". The body is parsed only after transport success, so a failure returns the error
        /// kind with a null AppFile.
        /// </summary>
        private static async System.Threading.Tasks.Task<Tuple<HttpErrorKind, AppFile>> checkServerAppVersionWithNoIndicator()
        {
            return await System.Threading.Tasks.Task.Run(async () =>
                {
                    AppFile appFile = null;
                    var result = await HttpClientService.Instance.PostFormContent(URLUtil.GetAppUpdateCheckURL(), new Dictionary<string, string>()
                        {
                            { "os", CDI.Resolve<IApplicationEnvironmentService>().GetIdentifierForUpdateCheckURL()},
                        }, 20
                        );

                    if (result.Item1 == HttpErrorKind.HEK_SUCCESS)
                    {
                        appFile = parseAppFile(result.Item2);
                    }

                    return Tuple.Create(result.Item1, appFile);
                }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns whether the user agreed to update. An optional update returns false without
        /// asking unless AlwaysCheckUpdate is set, while a mandatory update always shows the
        /// dialog.
        /// </summary>
        private static async System.Threading.Tasks.Task<bool> confirmUpdateAsync(CanvasUpdateResultTypes type)
        {
            if (CanvasUpdateResultTypes.ARBITRARY_UPDATE == type && !ApplicationSettingManager.Instance.Setting.AlwaysCheckUpdate)
            {
                return false;
            }

            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Splash, GoogleAnalyticsConsts.GAAction_ShowUpdate, "");

            bool isMandatoryUpdate = (CanvasUpdateResultTypes.MANDATORY_UPDATE == type);

            var (needUpdate, isAlwaysCheckUpdate) = CDI.Resolve<ILoginService>().ShowUpdateDialog(isMandatoryUpdate, false);

            //「常に最新バージョンをチェックする」チェックボックスがクリックされていたら、
            //設定ファイルに項目を設定するように変更
            ApplicationSettingManager.Instance.Setting.AlwaysCheckUpdate = isAlwaysCheckUpdate;
            await ApplicationSettingManager.Instance.SaveSettingAsync();

            return needUpdate;
        }

        /// <summary>
        /// Downloads the installer into the application settings folder and launches it. It returns
        /// SUCCESS after launching, otherwise the choice from the error dialog, which defaults to
        /// CANCEL if no button callback ran.
        /// </summary>
        private static async System.Threading.Tasks.Task<AppDownloadResult> downloadInstaller(AppFile appFile)
        {
            AppDownloadResult return_val = AppDownloadResult.CANCEL;

            var filePath = System.IO.Path.Combine(CDI.Resolve<IApplicationEnvironmentService>().GetApplicationSettingPath(), appFile.GetInstallerFileName());
            var downloadresult = await downloadInstallerWithoutIndicator(appFile.href, filePath);
            if (downloadresult == HttpErrorKind.HEK_SUCCESS)
            {
                CDI.Resolve<IApplicationEnvironmentService>().LaunchInstaller(filePath);
                return_val = AppDownloadResult.SUCCESS;
            }
            else
            {
                var buttons = new List<MessageDialogButton>
                {
                    new MessageDialogButton(Resources.Strings.Resources.BUTTON_TITLE_RETRY, () => { return_val = AppDownloadResult.RETRY; }, ButtonStyle.Postive),
                    new MessageDialogButton(Resources.Strings.Resources.BUTTON_TITLE_CANCEL, () => { return_val = AppDownloadResult.CANCEL; }, ButtonStyle.Normal),
                };

                CDI.Resolve<IGoogleAnalyticsService>().TrackError(GoogleAnalyticsConsts.GACategory_PC_SoftwareUpdate, ErrorCode.E00002);
                message.Show(new MessageData(MessageDialogType.Error, Resources.Strings.Resources.MESSAGE_TITLE_ERROR, CanvasWorkspaceError.GetMessage(ErrorCode.E00002), buttons));
            }

            return return_val;
        }

        /// <summary>
        /// Runs on a thread-pool task. Any existing file at savePath is removed before the
        /// download, which uses a timeout argument of 120.
        /// </summary>
        private static async System.Threading.Tasks.Task<HttpErrorKind> downloadInstallerWithoutIndicator(string url, string savePath)
        {
            return await System.Threading.Tasks.Task.Run(async () =>
            {
                CDI.Resolve<IApplicationEnvironmentService>().RemoveFileIfExists(savePath);
                return await HttpClientService.Instance.DownloadFile(url, savePath, 120);
            });
        }


        /// <summary>
        /// (非同期) キー認証サーバから、接続機材の情報を取得する
        /// </summary>
        /// <param name="accessCode">認証キー</param>
        /// <returns>取得アクション結果</returns>
        public static Tuple<HttpErrorKind, CanvasResult, AccessaryActivationInfo> CheckAccessaryInfo(string accessCode)
        {
            // Refreshes activation on demand behind the wait indicator. On success the in-memory
            // flags are always updated, while the stored copy is written under the current
            // CanvasUser only when SaveAuthInfo is set. On failure the flags are left as they were
            // and the returned info is null.
            return indicator.Show(async () =>
           {
               AccessaryActivationInfo activationInfo = null;
               var kind = HttpErrorKind.HEK_SUCCESS;
               var result = CanvasResult.SUCCESS;

               var activationResult = await GetAccessaryInfo(accessCode);
               if (activationResult.Item1 == HttpErrorKind.HEK_SUCCESS && activationResult.Item2 == CanvasResult.SUCCESS)
               {
                   activationInfo = activationResult.Item3;
                   if (ApplicationSettingManager.Instance.Setting.SaveAuthInfo)
                   {
                       var service = CDI.Resolve<IProtectedDataService>();
                       string currentUser = ApplicationSettingManager.Instance.Setting.CanvasUser;
                       await updateAccessaryInfo(service, activationInfo, currentUser);
                   }
                   SetActivateInfo(activationInfo);
               }
               else
               {
                   kind = activationResult.Item1;
                   result = activationResult.Item2;
               }
               return Tuple.Create(kind, result, activationInfo);
           });
        }

        /// <summary>
        /// The same request as the startup update check, shown with the checking-update label and
        /// without the retry dialog.
        /// </summary>
        public static Tuple<HttpErrorKind, AppFile> CheckServerAppVersion()
        {
            return indicator.Show(Resources.Strings.Resources.LABEL_CHECKING_UPDATE, async () =>
                {
                    return await checkServerAppVersionWithNoIndicator();
                });
        }

        /// <summary>
        /// kind, result and fcmData are written inside the lambda and read after indicator.Show
        /// returns. Traces: transport failure gives (kind, ERROR_UNKNOWN, null); envelope failure
        /// gives (HEK_SUCCESS, mapped code, null); success gives the decoded bytes.
        /// </summary>
        public static Tuple<HttpErrorKind, CanvasResult, byte[]> DownloadFcmData(string accessCode, string deviceUUID)
        {
            byte[] fcmData = null;
            var kind = HttpErrorKind.HEK_SUCCESS;
            var result = CanvasResult.SUCCESS;

            indicator.Show(async () =>
                {
                    var resultInfo = await HttpClientService.Instance.PostFormContent(URLUtil.GetDownloadFCMDataURL(), new Dictionary<string, string>()
                        {
                            { "device_uuid", deviceUUID },
                        }, 40);

                    if (resultInfo.Item1 != HttpErrorKind.HEK_SUCCESS)
                    {
                        kind = resultInfo.Item1;
                        result = CanvasResult.ERROR_UNKNOWN;
                        return;
                    }

                    var (parseResult, fcmDataJson) = ParseResponseJson<FcmDataJson>(resultInfo.Item2);
                    if (parseResult != CanvasResult.SUCCESS)
                    {
                        result = parseResult;
                        return;
                    }

                    // The Data field carries a base64 payload after a ";base64," prefix, which
                    // GetBinDataFromBase64 strips.
                    fcmData = GetBinDataFromBase64(fcmDataJson.Data);
                });

            return Tuple.Create(kind, result, fcmData);
        }

        /// <summary>
        /// Follows the same closure pattern and error traces as DownloadFcmData, but converts the
        /// JSON into a ScanData object instead of bytes.
        /// </summary>
        public static Tuple<HttpErrorKind, CanvasResult, ScanData> DownloadScanData(string accessCode, string deviceUUID)
        {
            ScanData scanData = null;
            var kind = HttpErrorKind.HEK_SUCCESS;
            var result = CanvasResult.SUCCESS;

            indicator.Show(async () =>
                {
                    var resultInfo = await HttpClientService.Instance.PostFormContent(URLUtil.GetDownloadScanDataURL(), new Dictionary<string, string>()
                        {
                            { "device_uuid", deviceUUID },
                        }, 40);

                    if (resultInfo.Item1 != HttpErrorKind.HEK_SUCCESS)
                    {
                        kind = resultInfo.Item1;
                        result = CanvasResult.ERROR_UNKNOWN;
                        return;
                    }

                    var (parseResult, scanDataJson) = ParseResponseJson<ScanDataJson>(resultInfo.Item2);
                    if (parseResult != CanvasResult.SUCCESS)
                    {
                        result = parseResult;
                        return;
                    }

                    scanData = ScanData.ConvertFromScanDataJson(scanDataJson);
                });

            return Tuple.Create(kind, result, scanData);
        }

        /// <summary>
        /// Keeps only the text after ";base64,". For "x;base64,&lt;payload&gt;", IndexOf gives 1,
        /// adding the separator length of 8 gives 9, and the substring from 9 is the payload.
        /// Without the separator, IndexOf gives -1 and the first seven characters are dropped.
        /// </summary>
        private static byte[] GetBinDataFromBase64(string base64str)
        {
            var separator = ";base64,";
            var index = base64str.IndexOf(separator) + separator.Length;
            return Convert.FromBase64String(base64str.Substring(index));
        }

        /// <summary>
        /// Public form of the installer download with the downloading label. It also deletes any
        /// existing file at savePath first.
        /// </summary>
        public static HttpErrorKind DownloadInstaller(string url, string savePath)
        {
            return indicator.Show(Resources.Strings.Resources.LABEL_DOWNLOADING, async () =>
                {
                    CDI.Resolve<IApplicationEnvironmentService>().RemoveFileIfExists(savePath);
                    return await HttpClientService.Instance.DownloadFile(url, savePath, 120);
                });
        }

        /// <summary>
        /// Sends the machine number, version, spec and grade behind the wait indicator. On
        /// transport failure it returns the error kind and null. HEK_SUCCESS with a null file means
        /// the reply held no complete firmware entry or could not be parsed.
        /// </summary>
        public static Tuple<HttpErrorKind, FirmwareFile> CheckServerFirmewareVersion(string number, string version, string spec, string grade)
        {
            return indicator.Show(Resources.Strings.Resources.LABEL_CHECKING_UPDATE, async () =>
                {

                    FirmwareFile firmwareFile = null;
                    var kind = HttpErrorKind.HEK_SUCCESS;

                    var result = await downloadLatestFirmware(new Dictionary<string, string>()
                        {
                            { URLUtil.PostParameterMachineNumber, number},
                            { URLUtil.PostParameterMachineVersion, version},
                            { URLUtil.PostParameterMachineSpec, spec},
                            { URLUtil.PostParameterMachineGrade, grade},
                        });

                    if (result.Item1 == HttpErrorKind.HEK_SUCCESS)
                    {
                        firmwareFile = result.Item2;
                    }
                    else
                    {
                        kind = result.Item1;
                    }

                    return Tuple.Create(kind, firmwareFile);
                }
            );
        }

        /// <summary>
        /// Envelope failures and replies missing any of version, href or size all return
        /// (HEK_SUCCESS, null). The server error code is not passed on.
        /// </summary>
        private static async System.Threading.Tasks.Task<Tuple<HttpErrorKind, FirmwareFile>> downloadLatestFirmware(Dictionary<string, string> parameter)
        {
            FirmwareFile result = null;
            var apiResult = await HttpClientService.Instance.PostFormContent(URLUtil.GetLatestFirmwareURL(), parameter, 120);
            if (apiResult.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                return Tuple.Create(apiResult.Item1, result);
            }

            var (parseResult, data) = ParseResponseJson<FirmwareJson>(apiResult.Item2);
            if (parseResult != CanvasResult.SUCCESS)
            {
                return Tuple.Create(apiResult.Item1, result);
            }

            if (data != null && data.Version != null && data.Href != null && data.Size != null)
            {
                result = new FirmwareFile { Version = data.Version, HRef = data.Href, Size = data.Size };
            }

            return Tuple.Create(HttpErrorKind.HEK_SUCCESS, result);
        }

        /// <summary>
        /// XML counterpart of ParseResponseJson. A body that does not load gives ERROR_UNKNOWN, a
        /// success flag gives SUCCESS, and anything else is looked up in error_codes, where an
        /// unlisted code throws to the caller.
        /// </summary>
        public static CanvasResult ParseResponse<T>(string value) where T : CommonXml
        {
            var loaded = XmlSerializeUtil.LoadFromString<T>(value);
            if (loaded == null)
            {
                return CanvasResult.ERROR_UNKNOWN;
            }

            if (loaded.Success)
            {
                return CanvasResult.SUCCESS;
            }

            return error_codes[loaded.ErrorCode];
        }

        /// <summary>
        /// Deserializes the CommonJson envelope. Any exception, such as malformed JSON, a missing
        /// error object or a code absent from error_codes, returns (ERROR_UNKNOWN, null). On a
        /// mapped server error, Data is still returned with the code.
        /// </summary>
        public static (CanvasResult e, T data) ParseResponseJson<T>(string value) where T : class
        {
            try
            {
                var loaded = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonJson<T>>(value);
                if (loaded == null)
                {
                    return (CanvasResult.ERROR_UNKNOWN, null);
                }

                if (loaded.Success)
                {
                    return (CanvasResult.SUCCESS, loaded.Data);
                }

                return (error_codes[loaded.Error.ErrorCode], loaded.Data);
            }
            catch
            {
                return (CanvasResult.ERROR_UNKNOWN, null);
            }
        }

        /// <summary>
        /// Parses the XML list of app files and returns the first entry whose architecture matches
        /// this machine, or null when none matches. A list that fails to load is logged as
        /// critical, and the call blocks on Wait until logging finishes.
        /// </summary>
        private static AppFile parseAppFile(string data)
        {
            var loaded = XmlSerializeUtil.LoadFromString<AppFiles>(data);
            var arch = CDI.Resolve<IApplicationEnvironmentService>().GetArchitecture();
            if (loaded == null || loaded.appFiles == null)
            {
                LogOutputUtil.WriteAsync(LogOutput.Event.Error, "XMLData", data, LogOutput.TypeCritical).Wait();
                return null;
            }

            return loaded.appFiles.Find(app => app.architecture == arch);
        }

        /// <summary>
        /// CanvasUser is cleared before deleteAuthSetting, so its single save persists both
        /// changes.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAllSetting()
        {
            ApplicationSettingManager.Instance.Setting.CanvasUser = "";
            await deleteAuthSetting();
        }

        /// <summary>
        /// Clears the in-memory code and every persisted auth value, recent file and activation
        /// string, then saves once. The static Activated* booleans are not reset here.
        /// </summary>
        private static async System.Threading.Tasks.Task deleteAuthSetting()
        {
            AccessCode = "";
            ApplicationSettingManager.Instance.Setting.AccessCode = "";
            ApplicationSettingManager.Instance.Setting.LastAuthDate = "";
            ApplicationSettingManager.Instance.Setting.RecentFiles.Clear();
            ApplicationSettingManager.Instance.Setting.ActivatedEIT = "";
            ApplicationSettingManager.Instance.Setting.ActivatedFoiling = "";
            ApplicationSettingManager.Instance.Setting.ActivatedLineEmbossing = "";
            ApplicationSettingManager.Instance.Setting.ActivatedRegionEmbossing = "";
            ApplicationSettingManager.Instance.Setting.ActivatedRhinestone = "";
            ApplicationSettingManager.Instance.Setting.ActivatedRollFeeder = "";
            ApplicationSettingManager.Instance.Setting.ActivatedStamp = "";
            ApplicationSettingManager.Instance.Setting.ActivatedSticker = "";
            ApplicationSettingManager.Instance.Setting.ActivatedPerforating = "";
            ApplicationSettingManager.Instance.Setting.ActivatedPrintToCut = "";
            ApplicationSettingManager.Instance.Setting.ActivatedScanNCutLink = "";
            ApplicationSettingManager.Instance.Setting.ActivatedVinylBlade = "";
            await ApplicationSettingManager.Instance.SaveSettingAsync();
        }

        /// <summary>
        /// Stores the current UTC time encrypted with the device UUID joined with user, which is
        /// the value isWithinLimit and getTermFromLastLogin later decrypt using CanvasUser.
        /// </summary>
        private static async System.Threading.Tasks.Task updateAuthDate(IProtectedDataService service, string user)
        {
            ApplicationSettingManager.Instance.Setting.LastAuthDate = service.GetEncryptedString(ProtectedDataType.KIND_LAST_AUTH_DATE, DateTime.UtcNow.ToString(), DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + user);
            await ApplicationSettingManager.Instance.SaveSettingAsync();
        }

        /// <summary>
        /// Hands the activation info to the settings manager under user, then saves the settings.
        /// </summary>
        public static async System.Threading.Tasks.Task updateAccessaryInfo(IProtectedDataService service, AccessaryActivationInfo activateInfo, string user)
        {
            ApplicationSettingManager.Instance.SetAccessaryActivationInfo(service, activateInfo, user);

            await ApplicationSettingManager.Instance.SaveSettingAsync();
        }

        /// <summary>
        /// CanvasUser is set before the code is encrypted, so the key pair here matches the one
        /// loginWithAccessCode builds from CanvasUser.
        /// </summary>
        private static async System.Threading.Tasks.Task updateAuthInfo(IProtectedDataService service, AuthByOpenIdJson data, string user)
        {
            ApplicationSettingManager.Instance.Setting.CanvasUser = user;
            ApplicationSettingManager.Instance.Setting.AccessCode = service.GetEncryptedString(ProtectedDataType.KIND_ACCESS_CODE, data.AccessCode, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + user);
            await ApplicationSettingManager.Instance.SaveSettingAsync();
        }

        private static async System.Threading.Tasks.Task updateSaveAuthInfo(bool isSave)
        {
            ApplicationSettingManager.Instance.Setting.SaveAuthInfo = isSave;
            await ApplicationSettingManager.Instance.SaveSettingAsync();
        }

        /// <summary>
        /// Copies all twelve activation flags into the static fields. A null argument throws
        /// NullReferenceException on the first read.
        /// </summary>
        public static void SetActivateInfo(AccessaryActivationInfo activateInfo)
        {
            ActivatedEIT = activateInfo.EIT;
            ActivatedFoiling = activateInfo.Foiling;
            ActivatedLineEmbossing = activateInfo.LineEmbossing;
            ActivatedRegionEmbossing = activateInfo.RegionEmbossing;
            ActivatedRhinestone = activateInfo.Rhinestone;
            ActivatedRollFeeder = activateInfo.RollFeeder;
            ActivatedStamp = activateInfo.Stamp;
            ActivatedSticker = activateInfo.Sticker;
            ActivatedPerforating = activateInfo.Perforating;
            ActivatedPrintToCut = activateInfo.PrintToCut;
            ActivatedScanNCutLink = activateInfo.ScanNCutLink;
            ActivatedVinylBlade = activateInfo.VinylBlade;
        }
    }
}
