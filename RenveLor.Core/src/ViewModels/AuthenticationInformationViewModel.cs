/*
 * Backs the account dialog that shows the canvas user name and offers Logout and Cancel buttons.
 * The constructor builds the button list once. Logout records an analytics event, then branches on
 * whether the application can close. If it can, it resets the file state, runs the sign-out work
 * under an indicator dialog and closes the main window. If it cannot, it only dismisses this
 * dialog.
 */
using System.Collections.Generic;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using RenveLor.Core.Models;
using RenveLor.Core.Utils;
using System.Net.Http;
using TORMENEX.Core.Model;

namespace RenveLor.Core.ViewModels
{
  using Resources = RenveLor.Resources.Strings.Resources;

  public class AuthenticationInformationViewModel : BaseDialogViewModel
  {
    private IBaseDialogService dialogService;
    private List<BaseDialogButton> commonButtonList;

    public AuthenticationInformationViewModel(IBaseDialogService service){
      dialogService = service;
      createFooterButtons();
    }

    void createFooterButtons()
    {
      // Logout uses the positive style and runs logoutCanvas; Cancel only dismisses the dialog
      // through the injected service.
      commonButtonList = new List<BaseDialogButton>
      {
        new BaseDialogButton(Resources.BUTTON_TITLE_LOGOUT, logoutCanvas, BaseDialogButton.BaseDialogButtonStyleKind.Positive),
        new BaseDialogButton(Resources.BUTTON_TITLE_CANCEL, dialogService.Dismiss)
      };
    }

    public override List<BaseDialogButton> CommonButtonList
    {
      get { return commonButtonList; }
    }

    public string CanvasUserName
    {
      get
      {
        // When the stored canvas user is null or empty, the name falls back to the one-time canvas
        // ID.
        if (!string.IsNullOrEmpty(ApplicationSettingManager.Instance.Setting.CanvasUser))
        {
          return ApplicationSettingManager.Instance.Setting.CanvasUser;
        }

        return CanvasAccessUtil.OneTimeCanvasID;
      }
    }

    void logoutCanvas()
    {
      CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Account, GoogleAnalyticsConsts.GAAction_Signout);

      // When CanClose returns false, the user stays signed in and only this dialog closes.
      if (ApplicationManager.Instance.CanClose())
      {
        // The shared file state is reset with false and no file before the sign-out request is
        // started.
        FileStateManager.Instance.SetFileState(false, null);
        sendRequest();
      }
      else
      {
        dialogService.Dismiss();
      }
    }

    void sendRequest()
    {
      // The server sign-out is posted only when both a stored canvas user and a device UUID are
      // present; the local settings are deleted either way.
      CDI.Resolve<IIndicatorDialogService>().Show(async () =>
      {
        // カンバスアカウントにサインイン中の場合は、サインアウトを送信する
        if ((!string.IsNullOrEmpty(ApplicationSettingManager.Instance.Setting.CanvasUser)) &&
          (!string.IsNullOrEmpty(DeviceUUIDSettingManager.Instance.Setting.DeviceUUID)))
        {

          var parm = new Dictionary<string, string>()
          {
              {"device_uuid", DeviceUUIDSettingManager.Instance.Setting.DeviceUUID }
          };

          // The device UUID is sent as the form field device_uuid to the logout URL.
          await HttpClientService.Instance.PostFormContent(URLUtil.GetLogoutURL(), parm);
        }

        await CanvasAccessUtil.DeleteAllSetting();
      });

      // メインウィンドウを閉じる
      MvvmCross.Mvx.IoCProvider.Resolve<IMainWindowService>().Close();
    }
  }
}
