using FCM.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Wpf.Views;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace RenveLor.Wpf
{
    /// <summary>
    /// The program. One instance runs at a time; the start fills both service containers, signs in
    /// and then shows the main window.
    /// </summary>
    public partial class App : Application, IMvxMainThreadAsyncDispatcher
    {
        /// <summary>
        /// Held while the program runs, so a second start ends at once; ApplicationService closes it
        /// before a restart.
        /// </summary>
        public static Mutex MultipleStartManageMutex { get; private set; }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MultipleStartManageMutex = new Mutex(true, "RenveLor.Wpf", out var isFirstInstance);
            if (!isFirstInstance)
            {
                Shutdown();
                return;
            }
            FcmDllImplementer.Instance = new ManagedFcmLibrary();

            var app = new Core.App();
            app.Initialize();
            Mvx.IoCProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(this);
            // The classes named "...Service" of this program and of TORMENEX serve their interfaces:
            // one instance each from Mvx, a new one per Resolve from CDI. The window services
            // remember the window they showed, so Mvx too gives a new one per Resolve.
            var services = new[] { typeof(App).Assembly, typeof(TORMENEX.Utils.TreeHelper).Assembly }
                .SelectMany(a => a.CreatableTypes().EndingWith("Service"))
                .AsInterfaces()
                .RegisterAsLazySingleton();
            services.Where(s => s.ImplementationType.IsSubclassOf(typeof(Services.WindowServiceBase))).RegisterAsDynamic();
            CDI.RegisterTypes(services);
            CDI.RegisterInstance(Mvx.IoCProvider.Resolve<IMvxMessenger>());
            CDI.RegisterInstance<IMvxMainThreadAsyncDispatcher>(this);

            CDI.Resolve<ILoginService>().ShowSplash();
            await LanguageManager.InitLanguageSettingAsync();
            await NewsDataManager.Instance.UpdateNewsData();
            // A declined sign-in ends the program.
            if (!await CanvasAccessUtil.Authenticate())
            {
                Shutdown();
                return;
            }
            // The splash became MainWindow when it was shown; MainView closes it once loaded.
            // MainWindow is the main window before the start view model (MainViewModel) sets its title.
            MainWindow = new MainWindow();
            MainWindow.Content = new MainView { DataContext = Activator.CreateInstance(app.AppStartViewModelType) };
            MainWindow.Show();
        }

        /// <summary>
        /// Runs the action on the user-interface thread.
        /// </summary>
        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            return Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    action();
                }
                catch (Exception) when (maskExceptions)
                {
                }
            }).Task;
        }
    }
}
