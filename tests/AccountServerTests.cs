/*
 * Runs RenveLor.Core's account features against a separate server process that each test starts on
 * its own loopback port, with the program's dialogs, protected data and environment replaced by
 * ServiceDouble answers. The constructor registers those doubles in both the CDI and MvvmCross
 * containers, and each dialog the program opens is recorded in mShown for the tests to assert on.
 * A test calls StartServer first, then SignIn, which drives the OAuth flow through
 * BrowseToLoopback. Run, Off and Until keep the program's blocking and async calls off the test's
 * context and bound each wait, and Dispose kills the server.
 */
using System.Diagnostics;
using System.Net.Http;
using MvvmCross;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels;
using FCM.Core;
using Tests.Doubles;
using Xunit;
using SaveFcmData = Fcmcore.SaveFcmData;

namespace Tests
{
    /// <summary>
    /// The tests share static state (CanvasAccessUtil's access code and offline flag, the
    /// process-wide server URL variable, the settings folder), so this collection turns off
    /// parallel runs and they go one after another.
    /// </summary>
    [CollectionDefinition("AccountServer", DisableParallelization = true)]
    public class AccountServerCollection { }

    /// <summary>
    /// RenveLor.Core's sign-in, agreement, accessory, update, transfer, download and sign-out code against the
    /// account server stand-in (stubs/AccountServer), which each test starts on a free loopback port.
    /// Only the WPF services (dialogs, protected data, the app environment) are test doubles.
    /// </summary>
    [Collection("AccountServer")]
    public class AccountServerTests : IDisposable
    {
        /// <summary>
        /// Static, so every test in the run reads and writes the same folder, and a sign-in saved
        /// by one SignIn can be found again by Authenticate; the environment double hands it out as
        /// both setting paths.
        /// </summary>
        static readonly string SettingFolder = Directory.CreateTempSubdirectory("renvelor-account").FullName;
        /// <summary>
        /// Each dialog the doubles were asked to show, in call order; Shown adds under a lock
        /// because the program may call the doubles from Task.Run threads.
        /// </summary>
        readonly List<string> mShown = new List<string>();
        /// <summary>
        /// Null when no server is running. Dispose kills it and clears it, and a test may call
        /// Dispose itself before xUnit does.
        /// </summary>
        Process mServer;

        public AccountServerTests()
        {
            // The services the main view model needs; the doubles below replace the ones these tests watch.
            CoreServices.Init();
            var (environment, environmentDouble) = ServiceDouble<IApplicationEnvironmentService>.Create();
            environmentDouble.Answers["GetSettingFilePath"] = a => SettingFolder;
            environmentDouble.Answers["GetApplicationSettingPath"] = a => SettingFolder;
            environmentDouble.Answers["GetAppVersionString"] = a => "1.0.0";
            environmentDouble.Answers["GetArchitecture"] = a => "x64";
            environmentDouble.Answers["GetIdentifierForUpdateCheckURL"] = a => "win";
            environmentDouble.Answers["GetCliendId"] = a => "client";
            environmentDouble.Answers["GetCliendSecret"] = a => "secret";
            // Records the contents of the installer file the program was given, so the update test
            // can check what was downloaded before launch.
            environmentDouble.Answers["LaunchInstaller"] = a => Shown("LaunchInstaller " + File.ReadAllText((string)a[0]), (object)null);
            // Reversible like the platform's protection, and never the plain text.
            var (protectedData, protectedDataDouble) = ServiceDouble<IProtectedDataService>.Create();
            protectedDataDouble.Answers["GetEncryptedString"] = a => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes((string)a[1]));
            protectedDataDouble.Answers["GetDecryptedString"] = a => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)a[1]));
            var (webView, webViewDouble) = ServiceDouble<IWebViewDialogService>.Create();
            // No page is shown: BrowseToLoopback plays the browser's part and hands the token back
            // as the dialog's result.
            webViewDouble.Answers["ShowWebLoginDialog"] = a => BrowseToLoopback((WebLoginViewModel)a[0]);
            webViewDouble.Answers["ShowWebAgreementDialog"] = a => Shown("agreement " + ((AgreementViewModel)a[0]).RequestUrl, true);
            var (login, loginDouble) = ServiceDouble<ILoginService>.Create();
            // Answers false as if the user closed the login; tests that sign in from stored
            // settings assert this entry never appears.
            loginDouble.Answers["ShowLogin"] = a => Shown("ShowLogin", Task.FromResult(false));
            // Answers (true, true), an accepted update, so an offered update goes on to download
            // and launch the installer.
            loginDouble.Answers["ShowUpdateDialog"] = a => Shown("ShowUpdateDialog", Tuple.Create(true, true));
            var (dialogs, dialogsDouble) = ServiceDouble<IBaseDialogService>.Create();
            dialogsDouble.Answers["ShowWindow"] = a => Shown("ShowWindow " + a[0].GetType().Name, (object)null);
            dialogsDouble.Answers["Dismiss"] = a => Shown("Dismiss", (object)null);
            // The user answers yes to each question.
            var (messages, messagesDouble) = ServiceDouble<IMessageDialogService>.Create();
            messagesDouble.Answers["Show"] = a =>
            {
                var message = (MessageData)a[0];
                Shown("Show " + message.Title, 0);
                if (message.Type == MessageDialogType.Question) message.ButtonList[0].PressedAction();
                return null;
            };
            // The program looks up some services through CDI and others through MvvmCross, so each
            // double goes to the container it is read from; the environment double goes to both.
            CDI.RegisterInstance(environment);
            CDI.RegisterInstance(protectedData);
            CDI.RegisterInstance(webView);
            CDI.RegisterInstance(login);
            CDI.RegisterInstance(messages);
            Mvx.IoCProvider.RegisterSingleton(environment);
            Mvx.IoCProvider.RegisterSingleton(dialogs);
            Mvx.IoCProvider.RegisterSingleton(ServiceDouble<IFileService>.Create().Service);
            // The start reads its settings as on a machine set to English.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            // Loads after the culture is set so the language chosen is English; Wait blocks the
            // constructor until it finishes.
            LanguageManager.InitLanguageSettingAsync().Wait();
        }

        public void Dispose()
        {
            if (mServer == null) return;
            // Kill(true) ends the whole process tree, and the 10 s wait lets the port close before
            // the next test. Clearing mServer makes a second Dispose return at once.
            mServer.Kill(true);
            mServer.WaitForExit(10000);
            mServer = null;
        }

        [Fact]
        public void AuthenticateWithTheStoredAccessCodeSignsInWithoutTheLoginPage()
        {
            StartServer();
            var accessCode = SignIn();
            // As at a new start of the program.
            CanvasAccessUtil.AccessCode = "";
            CanvasAccessUtil.IsOfflineLaunch = false;

            Assert.True(Run(CanvasAccessUtil.Authenticate));

            Assert.Equal(accessCode, CanvasAccessUtil.AccessCode);
            Assert.False(CanvasAccessUtil.IsOfflineLaunch);
            Assert.DoesNotContain("ShowLogin", mShown);
        }

        [Fact]
        public void SignInShowsTermsAndPrivacyAndTheServerKeepsTheAgreement()
        {
            var root = StartServer("--terms-id", "7", "--privacy-id", "3");
            SignIn();

            // The term and privacy ids given on the server's command line come back in the
            // agreement URLs, each under the root StartServer returned.
            Assert.Contains($"agreement {root}/account/login/terms/7", mShown);
            Assert.Contains($"agreement {root}/account/login/privacy_policy/3", mShown);
            // The agreement is posted in the background.
            Assert.True(Until(() =>
            {
                // Refetched on each try until both flags clear, for up to 20 s, since the
                // agreement post may not have reached the server yet.
                Run(AgreementManager.Instance.UpdateAgreementsInfo);
                return !AgreementManager.Instance.NeedShowTermsConditions && !AgreementManager.Instance.NeedShowPrivacyPolicy;
            }));
        }

        [Theory]
        [InlineData("1.1.0", true)]
        [InlineData("1.0.0", false)]
        public void StartupOffersTheUpdateOnlyWhenTheServerHasANewerApp(string serverVersion, bool offered)
        {
            StartServer("--app-version", serverVersion);
            SignIn();
            // Set after sign-in so the next Authenticate checks the server for a newer app.
            ApplicationSettingManager.Instance.Setting.AlwaysCheckUpdate = true;

            // An accepted update downloads the installer and starts it instead of the program.
            Assert.Equal(!offered, Run(CanvasAccessUtil.Authenticate));

            Assert.Equal(offered, mShown.Contains("ShowUpdateDialog"));
            // The expected text joins the server's version with the "win" identifier and "x64"
            // architecture the environment double answers. With "1.0.0", the same as
            // GetAppVersionString, neither the dialog nor the installer appears.
            Assert.Equal(offered, mShown.Contains($"LaunchInstaller RenveLor {serverVersion} setup for win x64"));
        }

        [Fact]
        public void TransferredFcmComesBackAsImportFromMachine()
        {
            StartServer();
            var accessCode = SignIn();
            // A file holding only a header with its format identifier, enough for both the
            // transfer and LoadFcmData.
            var fcm = FcmData.SaveFCM(new SaveFcmData { FileHeader = new SaveFcmData.Types.FileHeaderSection { FormatIdentifier = "#FCM" } });

            // Nothing has been sent to the machine yet.
            Assert.Equal(CanvasResult.E024_CACHEDATA_NOT_EXIST, Off(() => CanvasAccessUtil.DownloadFcmData(accessCode, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID)).Item2);
            Off(() => FcmManager.Instance.TransferFile(fcm));
            // Uses the same access code and device UUID as the empty download above, so only the
            // transfer in between differs.
            var (kind, result, data) = Off(() => CanvasAccessUtil.DownloadFcmData(accessCode, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID));

            Assert.Contains("ShowWindow TransferSuccessDialogViewModel", mShown);
            Assert.Equal((HttpErrorKind.HEK_SUCCESS, CanvasResult.SUCCESS), (kind, result));
            Assert.Equal(fcm, data);
            // The import from the machine accepts it as a cut file.
            Assert.NotNull(FcmManager.Instance.LoadFcmData(data));
        }

        [Fact]
        public void TransferFromTheExportDialogClosesItWhenTheServerTakesTheFile()
        {
            StartServer();
            SignIn();
            var fcm = FcmData.SaveFCM(new SaveFcmData { FileHeader = new SaveFcmData.Types.FileHeaderSection { FormatIdentifier = "#FCM" } });
            var dialog = new ExportFcmDialogViewModel(Mvx.IoCProvider.Resolve<IBaseDialogService>(), fcm);

            // Execute returns nothing, so the lambda returns 0 to give Off a value.
            Off(() => { dialog.TransferCommand.Execute(null); return 0; });

            Assert.Contains("ShowWindow TransferSuccessDialogViewModel", mShown);
            Assert.Contains("Dismiss", mShown);
        }

        [Fact]
        public void ScanDataForImageTraceArrivesWithItsSizeAndResolution()
        {
            // A 24-bit BMP of 2 x 1 pixels, rows padded to four bytes.
            var bmp = new MemoryStream();
            using (var w = new BinaryWriter(bmp))
            {
                w.Write("BM"u8); w.Write(62); w.Write(0); w.Write(54);
                w.Write(40); w.Write(2); w.Write(1); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(8); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                w.Write(new byte[] { 0, 0, 255, 255, 255, 255, 0, 0 });
            }
            var scanFile = Path.Combine(SettingFolder, "scan.bmp");
            File.WriteAllBytes(scanFile, bmp.ToArray());
            // The server is given the file path and the dpi to report; the assertions below check
            // that the bytes, pixel size and dpi all come back unchanged.
            StartServer("--scan", scanFile, "--scan-dpi", "200");
            var accessCode = SignIn();

            var (kind, result, scan) = Off(() => CanvasAccessUtil.DownloadScanData(accessCode, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID));

            Assert.Equal((HttpErrorKind.HEK_SUCCESS, CanvasResult.SUCCESS), (kind, result));
            Assert.Equal(bmp.ToArray(), scan.ByteData);
            Assert.Equal((2, 1, 200f), (scan.Width, scan.Height, scan.Dpi.HorizontalDpi));
        }

        [Fact]
        public void FirmwareUpdateSendsTheServersFirmwareToTheMachine()
        {
            StartServer("--firmware-version", "110");
            SignIn();
            // The machine on USB reports firmware 1.00, as the DataTransfer stand-in does, and keeps what it is sent.
            byte[] sent = null;
            var usb = CoreServices.Usb;
            // CoreServices.Usb's answers are replaced for this test only: any machine's status and
            // a transfer that keeps the sent file's bytes.
            usb.Answers["GetFirmwareStatus"] = a => Tuple.Create(TransferStatus.Success, new FirmwareStatus("STANDIN", "1.00", "", ""));
            usb.Answers["TransferFirmwareFile"] = a => { sent = File.ReadAllBytes((string)a[0]); return TransferStatus.Success; };

            Off(() => { new MainViewModel().FirmwareUpdateCommand.Execute(null); return 0; });

            Assert.Contains("Show " + RenveLor.Resources.Strings.Resources.LABEL_USB_TRANSFER_FIRM_SUCCESS_TITLE, mShown);
            // The sent file must start with the model name from the status above and the server's
            // firmware version 110.
            Assert.StartsWith("FW STANDIN 110", System.Text.Encoding.ASCII.GetString(sent));
        }

        [Fact]
        public void ScanDataImportedFromTheMachineComesInAtItsSizeAtTheWorkAreaTopLeft()
        {
            var scanFile = Path.Combine(SettingFolder, "scan-import.bmp");
            // The file content is never measured: its size and dpi come from the image double
            // below.
            File.WriteAllBytes(scanFile, "BM"u8.ToArray().Concat(new byte[52]).ToArray());
            StartServer("--scan", scanFile);
            SignIn();
            var canvas = CoreServices.LoadedCanvas();
            // The image service reads the scan as 300 x 150 pixels at 150 dpi.
            CoreServices.Images.Answers["GetImageSizeAndDpi"] = a => (new ScanCanvas.Structures.DoubleSize(300, 150), new Dpi(150, 150));

            Off(() => { FcmManager.Instance.DownloadAndLoadScanData(canvas.CanvasManager); return 0; });

            var image = Assert.Single(canvas.CanvasManager.LayerManager.Selected.Items.Items).ObjFrame.Bounds;
            var area = canvas.CanvasManager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin;
            // 300 px at 150 dpi is 2 in, or 50.8 mm, which is 5080 in hundredths of a millimetre;
            // 150 px gives 2540. Rounding absorbs floating error in the width and height.
            Assert.Equal((5080, 2540, area.X, area.Y), (Math.Round(image.Width), Math.Round(image.Height), image.X, image.Y));
        }

        [Fact]
        public void SignOutEndsTheSessionOnTheServerAndForgetsTheAccount()
        {
            StartServer();
            var accessCode = SignIn();

            // The dialog's first button is the sign-out.
            var signOut = new AuthenticationInformationViewModel(Mvx.IoCProvider.Resolve<IBaseDialogService>()).CommonButtonList[0];
            Off(() => { signOut.BaseDialogButtonPressedAction(); return 0; });

            // The indicator runs the sign-out in the background.
            Assert.True(Until(() => (ApplicationSettingManager.Instance.Setting.CanvasUser, ApplicationSettingManager.Instance.Setting.AccessCode) == ("", "")));
            // Putting the old code back into the client and getting E001_AUTH for it shows the
            // server no longer accepts the session, not just that the program forgot it.
            CanvasAccessUtil.AccessCode = accessCode;
            HttpClientService.Instance.UpdateAccessCode();
            Assert.Equal(CanvasResult.E001_AUTH, Off(() => CanvasAccessUtil.CheckAccessaryInfo(accessCode)).Item2);
        }

        [Fact]
        public void StartupGoesOnOfflineWhenTheServerIsDown()
        {
            StartServer();
            SignIn();
            // Stops the server but keeps the saved sign-in, so Authenticate must find the server
            // unreachable.
            Dispose();
            CanvasAccessUtil.IsOfflineLaunch = false;

            Assert.True(Run(CanvasAccessUtil.Authenticate));

            Assert.True(CanvasAccessUtil.IsOfflineLaunch);
            Assert.DoesNotContain("ShowLogin", mShown);
        }

        /// <summary>Starts the stand-in on a free port, points the program at it and returns its root.</summary>
        string StartServer(params string[] options)
        {
            var port = OAuthUtil.GetRandomUnusedPort();
            var bin = new DirectoryInfo(AppContext.BaseDirectory);
            // AppContext.BaseDirectory sits four levels below the repository root, one of them the
            // configuration and the last the target framework, so the server is taken from its
            // build of the same configuration and framework.
            var dll = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs", "AccountServer", "bin", bin.Parent.Name, bin.Name, "AccountServer.dll");
            var start = new ProcessStartInfo("dotnet");
            // ArgumentList passes each argument separately, so paths with spaces need no quoting;
            // the test's options go after the port.
            foreach (var a in new[] { dll, "--port", port.ToString(), "--Logging:LogLevel:Default=Warning" }.Concat(options)) start.ArgumentList.Add(a);
            mServer = Process.Start(start);
            var root = $"http://127.0.0.1:{port}";
            // Process-wide, so it also stays set for later tests until the next StartServer
            // overwrites it.
            Environment.SetEnvironmentVariable("RENVELOR_SERVER_URL", root);
            using var http = new HttpClient();
            // Polls a fixed page until it answers with success; a refused connection counts as not
            // ready yet, and the assert fails after 20 s.
            Assert.True(Until(() => { try { return http.GetAsync(root + "/cwsinfo/news/news.json").Result.IsSuccessStatusCode; } catch { return false; } }));
            return root;
        }

        /// <summary>Signs in through the browser page and the token path, keeping the sign-in; returns the access code.</summary>
        string SignIn()
        {
            // The empty string and true are passed straight to OAuthLogin; Run fails the test if
            // it takes over 60 s.
            Assert.True(Run(() => OAuthUtil.OAuthLogin("", true)));
            return CanvasAccessUtil.AccessCode;
        }

        /// <summary>What the sign-in page does in the browser: the account signs in and is sent back to the program's loopback address.</summary>
        string BrowseToLoopback(WebLoginViewModel vm)
        {
            // The listener starts before the request so the redirect back to the loopback address
            // finds it. A wait that times out does not throw, so a failed sign-in shows up as an
            // unset token.
            var listen = vm.StartHttpListen();
            using var browser = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            browser.GetAsync(vm.RequestUrl).Wait(TimeSpan.FromSeconds(10));
            listen.Wait(TimeSpan.FromSeconds(10));
            return vm.AccessToken;
        }

        T Shown<T>(string what, T result)
        {
            lock (mShown) mShown.Add(what);
            return result;
        }

        /// <summary>Runs the program's async code off the test's context, as its UI does, with a bound.</summary>
        static T Run<T>(Func<Task<T>> work)
        {
            // Task.Run moves the work off the xUnit context so the program's awaits never need it.
            // A timeout fails the assert, and a fault is rethrown by Result wrapped in an
            // AggregateException.
            var task = Task.Run(work);
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)));
            return task.Result;
        }

        /// <summary>Runs a blocking call of the program (one behind its indicator) off the test's context.</summary>
        static T Off<T>(Func<T> work) => Run(() => Task.FromResult(work()));

        /// <summary>
        /// Adapts a task without a value to the Run above by returning 0.
        /// </summary>
        static void Run(Func<Task> work) => Run(async () => { await work(); return 0; });

        static bool Until(Func<bool> done)
        {
            // Checks every 100 ms for up to 20 s; true as soon as done does, false on timeout, so
            // callers wrap it in Assert.True.
            for (var end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end; Thread.Sleep(100))
            {
                if (done()) return true;
            }
            return false;
        }
    }
}
