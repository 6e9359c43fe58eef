/*
 * Lets the user pick scan data for image tracing in one of two ways: a local file chosen through
 * ImageTraceManager, or scan data downloaded from a server for this device's UUID. Each button
 * first records an analytics event under the same category. Both load paths pass their data to
 * ShowImageTraceDialog on a service resolved fresh from the container. This dialog closes through
 * the service it was opened with, and only when that call returns true. Download failures at the
 * HTTP, parsing or server-status stage each end in an error dialog, and the picker stays open.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using MvvmCross;
using MvvmCross.ViewModels;

using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;

namespace RenveLor.Core.ViewModels
{
    public class ImageTraceFileSelectDialogViewModel : BaseDialogViewModel
    {
        CanvasViewModel canvasViewModel;
        IBaseDialogService dialogService;
        IMessageDialogService messageDialogService;
        IIndicatorDialogService indicator;

        List<BaseDialogButton> commonButtonList;
        public override List<BaseDialogButton> CommonButtonList
        {
            get
            {
                return this.commonButtonList;
            }
        }

        PropertyBindableCommand localFileSelectCommand;
        public PropertyBindableCommand LocalFileSelectCommand
        {
            get
            {
                // Built on first access and cached, so every binding reads the same command
                // instance.
                return this.localFileSelectCommand ?? (this.localFileSelectCommand = new PropertyBindableCommand(() =>
                {
                    CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect, GoogleAnalyticsConsts.GAAction_LoadFromPC, "", 1);
                    selectAndLoadFile();
                }));
            }
        }

        PropertyBindableCommand cloudFileSelectCommand;
        public PropertyBindableCommand CloudFileSelectCommand
        {
            get
            {
                return this.cloudFileSelectCommand ?? (this.cloudFileSelectCommand = new PropertyBindableCommand(() =>
                {
                    CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect, GoogleAnalyticsConsts.GAAction_LoadScanData, "", 1);
                    downloadAndLoadData();
                }));
            }
        }

        public ImageTraceFileSelectDialogViewModel(IBaseDialogService service, CanvasViewModel canvasViewModel)
        {
            this.canvasViewModel = canvasViewModel;
            this.dialogService = service;

            this.messageDialogService = CDI.Resolve<IMessageDialogService>();
            this.indicator = CDI.Resolve<IIndicatorDialogService>();

            // The footer list must exist before the view reads CommonButtonList.
            this.createFooterButtons();
        }

        void createFooterButtons()
        {
            this.commonButtonList = new List<BaseDialogButton>()
            {
                new BaseDialogButton(Resources.Strings.Resources.BUTTON_TITLE_CANCEL, () =>
                {
                    CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect, GoogleAnalyticsConsts.GAAction_Cancel, "", 1);
                    this.dialogService.Dismiss();
                }, BaseDialogButton.BaseDialogButtonStyleKind.Normal, true),
            };
        }

        void selectAndLoadFile()
        {
            // An empty or null path, such as a cancelled file picker, skips loading and leaves
            // this dialog open.
            var scanDataPath = ImageTraceManager.Instance.SelectFile(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect);
            if (!string.IsNullOrEmpty(scanDataPath))
            {
                // A second dialog service shows the trace dialog, while the field service that
                // opened this picker is the one dismissed.
                var dialogService = Mvx.IoCProvider.Resolve<IBaseDialogService>();
                if (dialogService.ShowImageTraceDialog(scanDataPath, this.canvasViewModel))
                {
                    this.dialogService.Dismiss();
                }
            }
        }

        void downloadAndLoadData()
        {
            // The request runs inside the busy indicator's Show, and the code after it reads the
            // returned tuple as the HTTP outcome and response body.
            var result = this.indicator.Show(async () =>
            {
                var accessCode = CanvasAccessUtil.AccessCode;
                var uuid = DeviceUUIDSettingManager.Instance.Setting.DeviceUUID;
                var param = new Dictionary<string, string>
                {
                    {"device_uuid", uuid},
                };

                return await HttpClientService.Instance.PostFormContent(URLUtil.GetDownloadScanDataURL(), param, 40);
            });

            // Any transport-level failure stops here with an app error code, before any JSON is
            // parsed.
            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                this.messageDialogService.ShowError(result.Item1.GetAppErrorCode(), GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect);
                return;
            }

            // Item1 is the server's status and Item2 the deserialized payload; only SUCCESS goes
            // on to use the payload.
            var response = CanvasAccessUtil.ParseResponseJson<ScanDataJson>(result.Item2);
            var status = response.Item1;
            var scanData = response.Item2;

            switch (status)
            {
                case CanvasResult.SUCCESS:
                    ScanData data = null;
                    bool isDataException = false;

                    // A conversion that throws and one that returns null are both reported as
                    // E00011.
                    try
                    {
                        data = ScanData.ConvertFromScanDataJson(scanData);
                    }
                    catch
                    {
                        isDataException = true;
                    }

                    if (data == null || isDataException)
                    {
                        this.messageDialogService.ShowError(ErrorCode.E00011, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect);
                        return;
                    }

                    var dialogService = Mvx.IoCProvider.Resolve<IBaseDialogService>();
                    if (dialogService.ShowImageTraceDialog(data, this.canvasViewModel))
                    {
                        this.dialogService.Dismiss();
                    }

                    break;
                // The not-registered status gets the transfer-failure dialog for receiving scan
                // data instead of a generic error.
                case CanvasResult.E022_SNCONLINE_NOT_REGISTERED:
                    var reason = TransferType.ReceiveScanData;

                    this.messageDialogService.ShowTransferFailDialog(reason, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect);

                    break;
                // The listed statuses and any unlisted one share a single path, where
                // CanvasWorkspaceError.GetError maps the status to the shown error code.
                case CanvasResult.E023_SCANDATA_NOT_EXIST:
                case CanvasResult.E001_AUTH:
                case CanvasResult.E011_REQUEST_HEADER:
                case CanvasResult.E012_REQUEST_PARAMETER:
                case CanvasResult.E003_EXPIRED:
                case CanvasResult.E004_ALREADY_LOGOUT:
                case CanvasResult.ERROR_UNKNOWN:
                case CanvasResult.E999_MAINTENANCE:
                case CanvasResult.E021_INVALID_FILE:
                default:
                    var errorCode = CanvasWorkspaceError.GetError(status);
                    this.messageDialogService.ShowError(errorCode, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_FileSelect);

                    break;
            }
        }
    }
}
