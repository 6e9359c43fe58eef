/*
 * Records an analytics event for the proxy-setting action at login, then opens the proxy dialog,
 * both through services resolved from CDI.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;

namespace RenveLor.Core.Utils
{
  public class LoginUtil
  {
    public static void ShowProxyDialog()
    {
      CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Login, GoogleAnalyticsConsts.GAAction_ProxySetting, "", 1);
      CDI.Resolve<IProxyDialogService>().ShowProxyDialog();
    }

  }
}
