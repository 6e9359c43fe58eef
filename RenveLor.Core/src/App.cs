/*
 * Configures MvvmCross to start on MainViewModel and registers one shared MvxMessengerHub as the
 * app-wide IMvxMessenger singleton.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using RenveLor.Core.ViewModels;

namespace RenveLor.Core
{
  public class App : MvvmCross.ViewModels.MvxApplication
  {
    public override void Initialize()
    {
      // Start the app with our MainViewModel
      RegisterAppStart<MainViewModel>();

      Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
    }
  }
}
