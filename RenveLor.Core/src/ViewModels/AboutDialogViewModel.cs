/*
 * Supplies the About dialog's title and version text, built from resource strings and two
 * services, plus a close command that passes control to the dialog service given to the
 * constructor.
 */
using MvvmCross.ViewModels;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using System;

namespace RenveLor.Core.ViewModels
{
  using Resources = RenveLor.Resources.Strings.Resources;

  public class AboutDialogViewModel : MvxViewModel
  {
    private IBaseDialogService dialogService;

    public AboutDialogViewModel(IBaseDialogService service)
    {
      this.dialogService = service;
    }
    #region Labels
    public string DialogTitleLabel
    {
      get { return Resources.LABEL_ABOUT; }
    }

    public string VersionLabel
    {
      get { 
        // Both services are resolved on every read, so each time the binding asks, the text shows
        // the current version and server number.
        var version = CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionString();
        var serverNo = CDI.Resolve<IURLService>().GetServerNo();
        // A server number of 0 gives the plain three-line text; any other value adds " Test
        // Version" after the version and a fourth line with the server number.
        if((serverNo == 0)){
          return Resources.LABEL_ABOUT_APP_NAME + Environment.NewLine +　Resources.LABEL_VERSION + " " + version + Environment.NewLine + Resources.LABEL_COPYRIGHT;
        }
        return Resources.LABEL_ABOUT_APP_NAME + Environment.NewLine +　Resources.LABEL_VERSION + " " + version + " Test Version" + Environment.NewLine + Resources.LABEL_COPYRIGHT + Environment.NewLine
             　　 + "Svr#: " + serverNo;
      }
    }
    #endregion

    #region CloseDialogCommand
    private PropertyBindableCommand closeDialogCommand;
    public PropertyBindableCommand CloseDialogCommand
    {
      // Created on first read and reused afterwards; running it calls Dismiss on the injected
      // dialog service.
      get { return closeDialogCommand ?? (closeDialogCommand = new PropertyBindableCommand(dialogService.Dismiss)); }
    }
    #endregion
  }
}
