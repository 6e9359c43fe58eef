// Test set-up for RenveLor.Core: both service containers filled once, with the platform-neutral
// classes where RenveLor.Core has them and ServiceDouble for the WPF services (windows, dialogs, pickers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FCM.Core;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Text;
using Tests.Headless;

namespace Tests.Doubles
{
    /// <summary>The file service of RenveLor.Core on the real file system.</summary>
    public class FileService : FileServiceBase
    {
    }

    /// <summary>The line pattern service of RenveLor.Core; headless, a pattern's native form is its dash array.</summary>
    public class LinePatternService : LinePatternServiceBase
    {
        protected override object ConvertPatternToNative(double[] pattern) => pattern;
    }

    /// <summary>
    /// The services of RenveLor.Core, registered in Mvx.IoCProvider and CDI.
    /// </summary>
    public static class CoreServices
    {
        static bool sReady;

        public static ServiceDouble<IMessageDialogService> Messages;
        public static ServiceDouble<IBaseDialogService> Dialogs;
        public static ServiceDouble<ISupportFunctionService> Support;
        public static ServiceDouble<IColorPickerService> ColorPicker;
        public static ServiceDouble<IUsbTransferService> Usb;
        public static ServiceDouble<IImageService> Images;

        static ServiceDouble<T> Add<T>() where T : class
        {
            var (service, d) = ServiceDouble<T>.Create();
            Add(service);
            return d;
        }

        static void Add<T>(T service) where T : class
        {
            Mvx.IoCProvider.RegisterSingleton<T>(service);
            CDI.RegisterInstance<T>(service);
        }

        /// <summary>Fills the containers once; later calls only clear the recorded calls.</summary>
        public static void Init()
        {
            if (!sReady)
            {
                sReady = true;
                FcmDllImplementer.Instance = new ManagedFcmLibrary();
                Add<IMvxMessenger>(new MvxMessengerHub());
                Add<IFileService>(new FileService());
                Messages = Add<IMessageDialogService>();
                Add<IFileDialogService>();
                Dialogs = Add<IBaseDialogService>();
                Add<IIndicatorDialogService>();
                Add<ICursorService>();
                Add<IGoogleAnalyticsService>();
                Images = Add<IImageService>();
                var area = Add<ICanvasAreaService>();
                area.Answers["GetModifierKeyCombination"] = a => new ScanCanvas.InputDevices.ModifierKeyCombination(false, true, false, false);
                area.Answers["GetCanvasMatImageName"] = a => "mat";
                Add<IMacTreeService>();
                Usb = Add<IUsbTransferService>();
                Support = Add<ISupportFunctionService>();
                Add<IImagePathService>();
                ColorPicker = Add<IColorPickerService>();
                Add<IDockFloatWindowService>();
                Add<IMainWindowService>();
                Add<IWebViewDialogService>();
                Add<IProxyDialogService>();
                Add<IApplicationService>();
                Add<IPDFService>();
                Add<IURLService>();
                Add<ILinePatternService>(new LinePatternService());
                // One font with one typeface, the default for new text.
                var font = new FontDisplayInfo { DisplayName = "Sans", FontFamilySourceName = "Sans", FontTypefaceInfoList = new List<FontTypefaceInfo> { new FontTypefaceInfo { DisplayName = "Regular" } } };
                var fonts = Add<IFontService>();
                fonts.Answers["GetFontDisplayInfoList"] = a => new List<FontDisplayInfo> { font };
                fonts.Answers["GetDefaultFont"] = a => font;
                fonts.Answers["GetDefaultFontTypeface"] = a => font.FontTypefaceInfoList[0];
                fonts.Answers["CovertTypefaceToLibraryValue"] = a => new FontInfo("Sans", FontStyle.FromWin(WinFontStyles.Normal), FontWeight.FromWin(WinFontWeights.Normal), "");
                Add<IPathDataService>();
                var env = Add<IApplicationEnvironmentService>();
                var settings = Path.Combine(Path.GetTempPath(), "renvelor-tests-" + Guid.NewGuid().ToString("N"));
                env.Answers["GetSettingFilePath"] = a => settings;
                env.Answers["IsLocaleMetric"] = a => true;
                env.Answers["GetAppVersionForFCM"] = a => 100u;
                env.Answers["GetPlatform"] = a => "Linux";
                env.Answers["GetCommandLineArgs"] = a => new string[0];
                var aes = Add<IAESService>();
                aes.Answers["EncryptTextWithAES"] = a => Encoding.UTF8.GetBytes((string)a[0]);
                aes.Answers["DecryptToTextWithAES"] = a => Encoding.UTF8.GetString((byte[])a[0]);
            }
            Messages.Calls.Clear();
            Dialogs.Calls.Clear();
        }

        /// <summary>
        /// A canvas view model whose view has loaded: the view's CreateManager, then ViewLoadedCommand.
        /// </summary>
        /// <param name="beforeLoad">panels built with the canvas view model before its view loads, as the main view model builds them</param>
        /// <param name="vm">the canvas view model to load, by default a new one</param>
        public static CanvasViewModel LoadedCanvas(Action<CanvasViewModel> beforeLoad = null, CanvasViewModel vm = null)
        {
            Init();
            Global.InputDevices = HeadlessInputDevices.Instance;
            Global.NativeOperator = new HeadlessNativeOperator();
            Global.DDParameters = new HeadlessDeviceParameters();
            vm = vm ?? new CanvasViewModel();
            vm.CreateManager = () => vm.AddNewManager(new HeadlessCanvasCreator(), new HeadlessDependencyInjectionService(),
                new UnitVec2(6, 12, UnitConverter.Unit.mm), DrawableViewModel.ManagerType.Canvas);
            beforeLoad?.Invoke(vm);
            vm.ViewLoadedCommand.Execute(null);
            // A new project on a 12 inch mat, as the main window's New does after the area is chosen.
            CanvasSettingManager.Instance.SetCanvasType(vm.CanvasManager, CanvasMatType.Mat12);
            vm.CanvasManager.CreateNew(string.Empty);
            vm.CanvasManager.HistoryManager.Clear();
            return vm;
        }

        /// <summary>
        /// The main view model, which builds the canvas view model and its panels, with the canvas
        /// view loaded.
        /// </summary>
        public static MainViewModel LoadedMain()
        {
            Init();
            var main = new MainViewModel();
            LoadedCanvas(null, main.CanvasViewModelInstance);
            return main;
        }
    }
}
