/*
 * Handles file downloads and account deletion for the account management web dialog. When the page
 * announces a download, a background task shows the save dialog on the main thread and stores the
 * chosen path. DownloadCompleted then moves the downloaded file to that path, deletes it, or
 * passes it to WebSvgToFcmConverter when the page asked for conversion. saveFilePath, saveFileTask
 * and needConvertFcm carry state from the start notice to DownloadCompleted, so the notice must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels.Web;
using RenveLor.Resources.Strings;
using MvvmCross;
using Newtonsoft.Json;

namespace RenveLor.Core.ViewModels;

public class AccountManagementDialogViewModel : GeneralWebViewModel
{
    private PropertyBindableCommand<string> loadedCommand;
    private string saveFilePath;

    private Task saveFileTask;
    private bool needConvertFcm;

    public bool RequireGetActivateInfo { get; set; }

    public AccountManagementDialogViewModel(IWebViewDialogService service)
    {
        this.service = service;
    }

     public async Task<string> GetAccountManagementUrl()
     {
         return await URLUtil.GetAccountManagementURL();
     }
    
    public PropertyBindableCommand<string> LoadedCommand =>
        loadedCommand ??= new PropertyBindableCommand<string>(_ => { RequireGetActivateInfo = true; });

    /// <summary>
    /// Returns the path at once if one is set; otherwise waits for a pending save dialog and
    /// returns whatever it left, which is empty or null after a cancel.
    /// </summary>
    private async Task<string> GetSaveFilePath()
    {
        if (!string.IsNullOrEmpty(saveFilePath))
        {
            return saveFilePath;
        }

        if (saveFileTask != null && !saveFileTask.IsCompleted)
        {
            await saveFileTask;
        }
        return saveFilePath;
    }

    public event Action<string> DownloadCanceled;
    
    private bool IsDownloadCanceled()
    {
        // True only when no dialog is pending and no path was chosen; while the dialog is still
        // open this is false, so DownloadCompleted goes on and waits in GetSaveFilePath.
        return (saveFileTask == null || saveFileTask.IsCompleted) && string.IsNullOrEmpty(saveFilePath);
    }
     
    public string GetSaveFileTempPath()
    {
        return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    private Task ShowSaveFileDialog(string fileName)
    {
        // Because the continuation is awaited, saveFileTask completes only after the cancel check
        // below has run.
        return saveFileTask = Task.Run(async () =>
        {
            await InvokeOnMainThreadAsync(() => { saveFilePath = CDI.Resolve<IFileDialogService>().ShowSaveFileDialog(new SelectableFile(SelectableFileSetMode.Individual, [FileType.Zip]), Resources.Strings.Resources.LABEL_SELECT_EXT_ZIP, Resources.Strings.Resources.BUTTON_TITLE_FILE_SAVE, fileName); })
                .ContinueWith(t =>
                {
                    if (string.IsNullOrEmpty(saveFilePath))
                    {
                        NotifyFileDownloadCanceledToWeb();
                        DownloadCanceled?.Invoke(fileName);
                    }
                });
        });
    }

    protected override void DidFinishNotifyDecode(NotifyDecodeResult result)
    {
        switch (result.Action)
        {
            case NotifyDecodeAction.FileDownloadStart:
                var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Data?.ToString() ?? "");
                var fileName = data?["fileName"];
                // Only a parseable "true" (any case) turns conversion on; a missing or other value
                // gives false.
                needConvertFcm = bool.TryParse(data?.GetValueOrDefault("needConvertFcm"), out var needConvert) && needConvert;
                // Clearing the previous path makes GetSaveFilePath and IsDownloadCanceled wait on
                // the new dialog instead.
                saveFilePath = "";
                ShowSaveFileDialog(fileName);
                break;
            case NotifyDecodeAction.FileDownloadFinished:
                break;
            case NotifyDecodeAction.AccountDeleted:
                InvokeOnMainThreadAsync(AccountDeleted);
                break;
        }
    }

    public async Task DownloadCompleted(string downloadPath)
    {
        if (IsDownloadCanceled())
        {
            File.Delete(downloadPath);
            return;
        }
        
        // Starts as success; only a failed move or conversion replaces it.
        var ret = (ReturnValue)true;
        if (!needConvertFcm)
        {
            try
            {
                var savePath = await GetSaveFilePath();
                if (!string.IsNullOrEmpty(savePath))
                {
                    File.Move(downloadPath, savePath, true);
                }
                else
                {
                    File.Delete(downloadPath);
                }
            }
            catch (Exception)
            {
                ret = ErrorCode.E10009;
            }
        }
        else
        {
            ret = await ConvertZipSvgToFcm(downloadPath);
            this.needConvertFcm = false;
        }
        
        if (!ret.Success)
        {
            CDI.Resolve<IMessageDialogService>().ShowError(ret.ErrorCode ?? ErrorCode.E10009);
        }
    }

    private async Task<ReturnValue> ConvertZipSvgToFcm(string downloadPath)
    {
        // GetSaveFilePath is passed as a delegate so the converter can await the user's choice
        // itself.
        return await WebSvgToFcmConverter.ConvertZipSvgToFcm(downloadPath, GetSaveFilePath);
    }

    /// <summary>
    /// Dismisses the dialog first; settings are deleted and the main window closed only when
    /// ApplicationManager allows closing.
    /// </summary>
    private async void AccountDeleted()
    {
        RequireGetActivateInfo = false;
        service.Dismiss();

        if (TORMENEX.Core.Model.ApplicationManager.Instance.CanClose())
        {
            FileStateManager.Instance.SetFileState(false);
            await CanvasAccessUtil.DeleteAllSetting();
            Mvx.IoCProvider.Resolve<IMainWindowService>().Close();
        }
    }
}
