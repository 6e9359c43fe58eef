/*
 * Imports SVG, DXF and FCM files, plus FCM and scan data downloaded by access code, onto the
 * canvas that an IManager exposes; it also exports that canvas to FCM bytes and saves or transfers
 * them. Each import validates its input first. It then runs the shape building inside a
 * synchronous indicator dialog, wrapped in a HistoryProhibitManager, and turns the builder's
 * result into error codes or one combined warning dialog. Export goes through CreateTempFCM, which
 * returns bytes that are then passed to SelectAndSaveFile, TransferFile, TransferFileToArtspira or
 * TransferUsbFile. One shared instance holds the dialog, analytics and file services that all of
 * these paths use.
 */
#nullable enable

using System.Xml.Linq;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using Strings = RenveLor.Resources.Strings.Resources;
using GAConsts = RenveLor.Core.Services.GoogleAnalyticsConsts;
using MvvmCross;
using ScanCanvas;
using ScanCanvas.Fcm;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;

namespace RenveLor.Core.Models;

public class FcmManager
{
    #region constructors

    /// <summary>
    /// Created on first access to Instance. Because the field and the constructor are protected, a
    /// subclass can put its own instance here.
    /// </summary>
    protected static FcmManager? instance;
    public static FcmManager Instance => instance ??= new();

    private IMessageDialogService messageDialogService;
    private IIndicatorDialogService indicatorDialogService;
    private IGoogleAnalyticsService gaService;
    private IFileService fileService;

    #endregion

    #region Constants

    private readonly string EXTENSION_FCM = ".fcm";

    #endregion

    #region Methods for public

    /// <summary>
    /// Resolves its services from two containers, CDI and the MvvmCross IoC provider, so every one
    /// of them must be registered before Instance is first read.
    /// </summary>
    protected FcmManager()
    {
        messageDialogService = CDI.Resolve<IMessageDialogService>();
        indicatorDialogService = CDI.Resolve<IIndicatorDialogService>();
        gaService = CDI.Resolve<IGoogleAnalyticsService>();
        fileService = Mvx.IoCProvider.Resolve<IFileService>();
    }

    #endregion

    /// <summary>
    /// Parses the text as XML and takes the first "g" element in document order, which may sit at
    /// any depth. It removes that element and appends its child nodes to the end of the root, so
    /// they no longer sit where the group was. If there is no group, or the text does not parse,
    /// the input is returned unchanged.
    /// </summary>
    private string ignoreTopLevelGroup(string svgText)
    {
        try
        {
            XElement svgElement = XElement.Parse(svgText);
            XNamespace svgns = svgElement.Name.Namespace;
            XElement? firstGroup = svgElement.Descendants(svgns + "g").FirstOrDefault();
            if (firstGroup != null)
            {
                var children = firstGroup.Nodes().ToList();
                firstGroup.Remove();
                svgElement.Add(children);
                return svgElement.ToString();
            }

            return svgText;
        }
        catch
        {
            return svgText;
        }
    }

    /// <summary>
    /// Any HTTP or canvas failure is reported through showDownloadAPIError and stops the import. A
    /// successful call with null data ends silently. LoadFcmData may return null, and
    /// LoadFromFcmFileData rejects null with E11002. A failed import that has no ErrorCode also
    /// falls back to E11002.
    /// </summary>
    public void DownloadAndLoadFCM(IManager manager)
    {
        string accessCode = CanvasAccessUtil.AccessCode;
        string deviceUuId = DeviceUUIDSettingManager.Instance.Setting.DeviceUUID;
        var (httpErrorKind, canvasErrorCode, data) = CanvasAccessUtil.DownloadFcmData(accessCode, deviceUuId);
        if (httpErrorKind != HttpErrorKind.HEK_SUCCESS || canvasErrorCode != CanvasResult.SUCCESS)
        {
            showDownloadAPIError(httpErrorKind, canvasErrorCode, DownloadAPIType.DownloadFCM);
            return;
        }

        if (data == null)
        {
            return;
        }

        manager.SelectionImpl.CheckSpecialGroup();

        // Validate
        FcmFile? fcmData = LoadFcmData(data);

        // Import
        ReturnValue ret = LoadFromFcmFileData(manager, fcmData!);
        if (!ret)
        {
            showError(ret.ErrorCode ?? ErrorCode.E11002);
        }
    }

    /// <summary>
    /// Tells showDownloadAPIError which "data not found" message fits a canvas result.
    /// DownloadRecipeData has no case of its own there, so for it those results show nothing.
    /// </summary>
    private enum DownloadAPIType
    {
        DownloadSVG, DownloadFCM, DownloadScanData, DownloadRecipeData,
    }

    /// <summary>
    /// Converts the image's pixel size to SC units, using the horizontal and vertical DPI for each
    /// axis separately. It then adds the image at the top-left corner of the work area. Missing
    /// bytes end the method without a message.
    /// </summary>
    public void DownloadAndLoadScanData(IManager manager)
    {
        string accessCode = CanvasAccessUtil.AccessCode;
        string deviceUuId = DeviceUUIDSettingManager.Instance.Setting.DeviceUUID;
        var (httpErrorKind, canvasErrorCode, data) = CanvasAccessUtil.DownloadScanData(accessCode, deviceUuId);
        if (httpErrorKind != HttpErrorKind.HEK_SUCCESS || canvasErrorCode != CanvasResult.SUCCESS)
        {
            showDownloadAPIError(httpErrorKind, canvasErrorCode, DownloadAPIType.DownloadScanData);
            return;
        }

        var byteData = data?.ByteData;
        if (byteData == null)
        {
            return;
        }

        manager.SelectionImpl.CheckSpecialGroup();

        // Add image
        var sizeDpi = Mvx.IoCProvider.Resolve<IImageService>().GetImageSizeAndDpi(byteData);
        var size = sizeDpi.size;
        var dpi = sizeDpi.dpi;
        var width = UnitConverter.PixelToSC(size.W, dpi.HorizontalDpi);
        var height = UnitConverter.PixelToSC(size.H, dpi.VerticalDpi);
        var point = manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft;
        ManagerImplementer.AddImageElement(manager, byteData, point.X, point.Y, width, height, UnitConverter.Unit.SC);
    }

    /// <summary>
    /// An HTTP failure takes precedence and is mapped to an app error code. Otherwise the canvas
    /// result decides the message. E024 shows a message only for FCM or SVG, and E023 only for scan
    /// data. E022 opens the transfer-fail dialog only for scan data. In every other combination of
    /// those three codes nothing is shown, and any other code goes through the generic mapping.
    /// </summary>
    private void showDownloadAPIError(HttpErrorKind httpErrorKind, CanvasResult canvasErrorCode, DownloadAPIType type)
    {
        if (httpErrorKind != HttpErrorKind.HEK_SUCCESS)
        {
            showError(httpErrorKind.GetAppErrorCode());
            return;
        }

        switch (canvasErrorCode)
        {
            case CanvasResult.E024_CACHEDATA_NOT_EXIST:
                if (type == DownloadAPIType.DownloadFCM)
                {
                    showError(ErrorCode.E01006); // FCM data not exists
                    break;
                }

                if (type == DownloadAPIType.DownloadSVG)
                {
                    showError(ErrorCode.E01003); // SVG data not exists
                    break;
                }

                break;

            case CanvasResult.E022_SNCONLINE_NOT_REGISTERED:
                if (type == DownloadAPIType.DownloadScanData)
                {
                    messageDialogService.ShowTransferFailDialog(TransferType.ReceiveScanData, GAConsts.GACategory_PC_Main);
                    break;
                }

                break;

            case CanvasResult.E023_SCANDATA_NOT_EXIST:
                if (type == DownloadAPIType.DownloadScanData)
                {
                    showError(ErrorCode.E01005); // Scan data not exists
                    break;
                }

                break;

            default:
                showError(CanvasWorkspaceError.GetError(canvasErrorCode));
                break;
        }
    }

    /// <summary>
    /// Records the analytics event before reading the file, so the event is logged even when the
    /// content later proves unusable.
    /// </summary>
    internal ReturnValue LoadFromSVGFilePath(IManager manager, string selectedFilePath)
    {
        gaService.TrackEvent(GAConsts.GACategory_PC_Main, GAConsts.GAAction_ImportImageFile_Ext, GAConsts.GALabel_SVG, 1);

        var content = fileService.ReadAllText(selectedFilePath);
        return LoadFromSVGFileData(manager, content);
    }

    /// <summary>
    /// Empty text returns E11006 before the history is touched. The lambda sets isResize and
    /// hasPerforating, which are read after it returns. It calls Cancel on the history guard when
    /// nothing was built or when perforation is found while the feature is off; in those cases it
    /// adds nothing to the canvas. A build error returns its code only after the lambda has
    /// finished.
    /// </summary>
    private ReturnValue LoadFromSVGFileData(IManager manager, string content, bool isCanvasProject = false)
    {
        if (string.IsNullOrEmpty(content))
        {
            return ErrorCode.E11006;
        }

        using (var historyProhibitManager = new HistoryProhibitManager(manager.HistoryManager))
        {
            // When isCanvasProject is true, the builder is told there is a content group and the
            // whole result object list is added. Otherwise only the free forms are added, shrunk
            // to fit first.
            bool hasContentGroup = isCanvasProject;
            var isResize = false;
            bool hasPerforating = false;
            var svgBuildResult = indicatorDialogService.ShowSynchronously(() =>
            {
                var result = FreeFormBuilder.BuildFromSvg(manager, content, hasContentGroup, false);
                var freeForms = result.FreeForms;
                if (freeForms == null || freeForms.Count() == 0)
                {
                    historyProhibitManager.Cancel();
                    return result; // Cannot read file
                }

                if (!CanvasAccessUtil.ActivatedPerforating)
                {
                    // Check include hole perforating
                    if (freeForms.Any(f => f.IsPierce))
                    {
                        historyProhibitManager.Cancel();
                        hasPerforating = true;
                        return result; // Contain perforating
                    }
                }

                if (!isCanvasProject)
                {
                    // The returned flag is true when the shapes had to be scaled down to fit the
                    // work-area width and height. That flag adds warning N11002.
                    isResize = manager.SCObjectImpl.ShrinkToFitWithinRange(freeForms, manager.CanvasManager.CanvasBack.WorkArea.Width, manager.CanvasManager.CanvasBack.WorkArea.Height);
                    ManagerImplementer.AddSVGToCanvasWorkarea(manager, freeForms);
                }
                else
                {
                    ManagerImplementer.AddContentsSVGToCanvasWorkarea(manager, result.ScanCanvasObjects!);
                }

                return result;
            });

            List<ErrorCode> warns = new();
            // NoVariableDefines is only a warning and the load goes on. A missing path returns
            // E11006, and either too-small error returns E11005. Any other build error value falls
            // through to the remaining warnings.
            switch (svgBuildResult.Error)
            {
                case SvgBuildResult.SvgBuildError.NoVariableDefines:
                    warns.Add(ErrorCode.N11001);
                    break;

                case SvgBuildResult.SvgBuildError.NoPathInSelection:
                    return ErrorCode.E11006;

                case SvgBuildResult.SvgBuildError.ShapeTooSmall:
                case SvgBuildResult.SvgBuildError.FinalResultShapeTooSmall:
                    return ErrorCode.E11005;
            }
            // Perforation is shown here as an error dialog rather than returned, so the method
            // goes on to show any warnings.
            if (hasPerforating)
            {
                showError(ErrorCode.E95001);
            }
            if (isResize)
            {
                warns.Add(ErrorCode.N11002);
            }
            showSVGWarnings(warns);
        }

        return true;
    }

    internal ReturnValue LoadFromDXFFilePath(IManager manager, string selectedFilePath)
    {
        gaService.TrackEvent(GAConsts.GACategory_PC_Main, GAConsts.GAAction_ImportImageFile_Ext, GAConsts.GALabel_DXF, 1);
        var content = fileService.ReadAllByte(selectedFilePath);
        return LoadFromDXFFileData(manager, content);
    }

    /// <summary>
    /// Null or empty bytes return E11011. The builder takes a callback that opens the DXF setting
    /// dialog and divides its value by 1000. After building, each shape is scaled up by 1000 about
    /// the work-area top-left: a shape 0.05 wide becomes 50 wide. It is then shrunk to fit the work
    /// area if it is too large.
    /// </summary>
    private ReturnValue LoadFromDXFFileData(IManager manager, byte[] content)
    {
        if (content == null || content.Length == 0)
        {
            return ErrorCode.E11011;
        }

        using (var historyProhibitManager = new HistoryProhibitManager(manager.HistoryManager))
        {
            var isResize = false;
            var svgBuildResult = indicatorDialogService.ShowSynchronously(() =>
            {
                var result = FreeFormBuilder.BuildFromDxf(manager, content, () => Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowDxfSettingDialog() / 1000);
                var shapes = result.FreeForms;
                if (shapes == null || shapes.Count() == 0)
                {
                    historyProhibitManager.Cancel();
                    return result; // Cannot read file
                }

                var meterToMillimeter = 1000;
                foreach (var s in shapes)
                {
                    s.Resize(meterToMillimeter, meterToMillimeter, manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft);
                }
                isResize = manager.SCObjectImpl.ShrinkToFitWithinRange(shapes, manager.CanvasManager.CanvasBack.WorkArea.Width, manager.CanvasManager.CanvasBack.WorkArea.Height);

                ManagerImplementer.AddDXFToCanvasWorkarea(manager, shapes);
                return result;
            });

            // The same build errors as the SVG path, but mapped to DXF codes: a missing path gives
            // E11010 and a too-small shape gives E11011. The resize warning is N11003 rather than
            // N11002.
            List<ErrorCode> warns = new();
            switch (svgBuildResult.Error)
            {
                case SvgBuildResult.SvgBuildError.NoVariableDefines:
                    warns.Add(ErrorCode.N11001);
                    break;

                case SvgBuildResult.SvgBuildError.NoPathInSelection:
                    return ErrorCode.E11010;

                case SvgBuildResult.SvgBuildError.ShapeTooSmall:
                case SvgBuildResult.SvgBuildError.FinalResultShapeTooSmall:
                    return ErrorCode.E11011;
            }

            if (isResize)
            {
                warns.Add(ErrorCode.N11003);
            }
            showSVGWarnings(warns);
        }
        return true;
    }

    /// <summary>
    /// Joins all collected codes into a single warning dialog, so several warnings appear together.
    /// An empty list shows nothing.
    /// </summary>
    private void showSVGWarnings(List<ErrorCode> warns)
    {
        if (warns.Count == 0)
        {
            return;
        }

        messageDialogService.ShowWarning(CanvasWorkspaceError.ConcatErrors(warns));
    }

    /// <summary>
    /// A bad header, or any exception, makes LoadFcmData return null. The null-forgiving operator
    /// passes that null on, where it is rejected as E11002.
    /// </summary>
    internal ReturnValue LoadFromFcmFilePath(IManager manager, string filePath)
    {
        gaService.TrackEvent(GAConsts.GACategory_PC_Main, GAConsts.GAAction_ImportImageFile_Ext, GAConsts.GALabel_FCM, 1);

        var content = fileService.ReadAllByte(filePath);
        FcmFile? fcmFile = LoadFcmData(content);
        return LoadFromFcmFileData(manager, fcmFile!);
    }

    /// <summary>
    /// The checks run in order: read error, then the group check (only when the selection hierarchy
    /// is 4 or deeper), then perforation when the feature is not activated. Conversion into the
    /// canvas happens only after all of them pass, and it runs under the indicator with history
    /// recording held back.
    /// </summary>
    private ReturnValue LoadFromFcmFileData(IManager manager, FcmFile fcmFile)
    {
        // Validate
        if (fcmFile == null || fcmFile.IsReadError)
        {
            return ErrorCode.E11002;
        }

        if (ManagerImplementer.GetSelectedItemHierarchy(manager) >= 4) // canvas level is group or lower
        {
            if (FcmFileHasGroup(fcmFile)) return ErrorCode.E90003; // File has group
        }

        bool isPierce = false;
        if (!CanvasAccessUtil.ActivatedPerforating && fcmFile.IncludePerforating)
        {
            isPierce = true;
        }

        if (isPierce)
        {
            return ErrorCode.E95001; // Can not contain perforating
        }

        using (var historyProhibitManager = new HistoryProhibitManager(manager.HistoryManager))
        {
            indicatorDialogService.ShowSynchronously(() =>
            {
                var file = new ScanCanvas.Fcmx.FcmxFile(manager);
                file.FromFcm(fcmFile);
            });
        }

        return true;
    }

    /// <summary>
    /// A piece with more than one path counts as a group. With pieces holding 1, 1 and 3 paths the
    /// result is true; if every piece holds a single path it is false.
    /// </summary>
    private bool FcmFileHasGroup(FcmFile fcmFile)
    {
        return fcmFile.CutData.PieceTable.Piece.Any(section => section.Paths.Count() > 1);
    }

    /// <summary>
    /// Null shows nothing. Warnings and errors are handled separately and both may appear. Warnings
    /// are mapped, joined into one text and shown only if that text is not empty. Errors are shown
    /// as a list under the save-confirmation analytics category.
    /// </summary>
    public void ShowToFCMErrors(ScanCanvas.Fcmx.FcmExportReturnValue errors)
    {
        if (errors == null)
        {
            return;
        }

        // Warnings
        if (errors.Warnings.Count > 0)
        {
            var warnings = errors.Warnings.Select(CanvasWorkspaceError.GetError);
            var warn = CanvasWorkspaceError.ConcatErrors(warnings);
            if (!string.IsNullOrEmpty(warn))
            {
                messageDialogService.ShowWarning(warn);
            }
        }

        // Errors
        if (errors.Errors.Count > 0)
        {
            var msgs = errors.Errors.Select(CanvasWorkspaceError.GetError);
            messageDialogService.ShowError(msgs, GAConsts.GACategory_PC_SaveConfirmation);
        }
    }

    /// <summary>
    /// Shared by every save dialog, so the dialog offers only the FCM file type.
    /// </summary>
    private static List<FileType> fileTypeList = new() { FileType.Fcm };

    /// <summary>
    /// ret starts as false, and the finally block shows an error only when a path was chosen and
    /// the write failed. A null payload or a cancelled dialog therefore returns false with no
    /// message. A write failure without its own code is reported as E10005.
    /// </summary>
    public bool SelectAndSaveFile(byte[] fcmData)
    {
        string selectedFile = "";
        ReturnValue ret = false;
        try
        {
            if (fcmData == null)
            {
                return false;
            }

            // Save file as
            selectedFile = Mvx.IoCProvider.Resolve<IFileDialogService>()
                .ShowSaveFileDialog(new SelectableFile(SelectableFileSetMode.Individual, fileTypeList),
                    Strings.LABEL_SELECT_EXT_FCM, Strings.MESSAGE_TITLE_EXPORT_FCM_FILE_SELECT, null);

            if (string.IsNullOrEmpty(selectedFile))
            {
                // Cancel dialog
                return false;
            }

            // Makes sure the saved name ends in the .fcm extension when the user did not type it.
            selectedFile = fileService.AppendExtension(selectedFile, EXTENSION_FCM);
            ret = fileService.WriteAllByte(selectedFile, fcmData);
            return ret;
        }
        finally
        {
            if (!ret)
            {
                if (!string.IsNullOrEmpty(selectedFile))
                {
                    var errorCode = ret.ErrorCode ?? ErrorCode.E10005;
                    messageDialogService.ShowError(errorCode, GAConsts.GACategory_PC_SaveConfirmation);
                }
            }
        }
    }

    public bool TransferFile(byte[] fcmData)
    {
        return sendTransferRequest(URLUtil.GetTransferURL(), TransferType.SendFcmToScanNCut, fcmData);
    }

    /// <summary>
    /// Parses the bytes first. Data with rhinestones or perforation opens the Artspira
    /// transfer-fail dialog and is never sent.
    /// </summary>
    public bool TransferFileToArtspira(byte[] fcmData)
    {
        var fcmFile = ScanCanvas.Fcm.FcmFile.Create(fcmData);

        if (fcmFile.IncludeRhinestone || fcmFile.IncludePerforating)
        {
            messageDialogService.ShowTransferFailDialog(TransferType.SendFcmToArtspira, GAConsts.GACategory_PC_Main);
            return false;
        }

        return sendTransferRequest(URLUtil.GetTransferArtspiraURL(), TransferType.SendFcmToArtspira, fcmData);
    }

    /// <summary>
    /// Null data returns false before any request is made. The request runs under the indicator
    /// dialog. An HTTP failure is shown and returns false; otherwise the JSON response decides the
    /// outcome.
    /// </summary>
    private bool sendTransferRequest(string transferUrl, TransferType transferType, byte[] fcmData)
    {
        if (fcmData == null)
        {
            return false;
        }

        // Send data
        var (httpErrorKind, response) = indicatorDialogService.Show(async () => await sendRequest(transferUrl, fcmData));
        if (httpErrorKind != HttpErrorKind.HEK_SUCCESS)
        {
            showError(httpErrorKind.GetAppErrorCode());
            return false;
        }

        var (canvasErrorCode, transfer) = CanvasAccessUtil.ParseResponseJson<DataTransferJson>(response);
        switch (canvasErrorCode)
        {
            // Success
            case CanvasResult.SUCCESS:
                // Stores the unique code returned by the server, or an empty string when the
                // response has none, and then reports success.
                TransferSettingManager.Instance.Setting.UniqueCode = transfer?.UniqueCode ?? "";
                Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowTransferSuccessDialog(transferType);
                return true;

            // Specific case show dialog
            case CanvasResult.E022_SNCONLINE_NOT_REGISTERED:
                messageDialogService.ShowTransferFailDialog(transferType, GAConsts.GACategory_PC_Main);
                return false;

            default:
                showError(CanvasWorkspaceError.GetError(canvasErrorCode));
                return false;
        }

        // Posts the bytes as multipart content with the device UUID as a form field, waiting for
        // the result off the captured context.
        async Task<Tuple<HttpErrorKind, string>> sendRequest(string url, byte[] fcmData)
        {
            string deviceUuId = DeviceUUIDSettingManager.Instance.Setting.DeviceUUID;
            string uniqueCode = TransferSettingManager.Instance.Setting.UniqueCode;
            // Builds the upload file name, not a date: at most the first 31 characters of the
            // current file name, an underscore, the UTC time as yyyyMMddHHmmss followed by the
            // literal letters UTC, and then .fcm. A 40-character name is cut to 31 characters.
            var datetime = $"{new string(FileStateManager.Instance.CurrentFileNameWithoutExtension.Take(31).ToArray())}_{DateTime.UtcNow:yyyyMMddHHmmssUTC}.fcm";
            return await HttpClientService.Instance.PostMultiPartContent(url, fcmData, datetime, new()
            {
                { "device_uuid", deviceUuId },
            }, 40).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Clears the selection before saving so the export does not depend on what is selected. Errors
    /// are shown to the user before the check below. Any error makes the method return null, while
    /// warnings alone still return the data. A null result from SaveFcmData also yields null.
    /// </summary>
    public byte[]? CreateTempFCM(IManager manager)
    {
        // GA Tracking
        trackExportFcmEvent(manager.CanvasManager.Type);

        // Clear selection
        manager.SelectionImpl.ClearSelection();

        // Save FCM file data
        var errors = indicatorDialogService.ShowSynchronously(() => SaveFcmData(manager));

        // Check return value
        ShowToFCMErrors(errors);
        if (errors != null && errors.Errors.Count != 0)
        {
            // Errors!!!
            return null;
        }

        return errors?.Data;
    }

    /// <summary>
    /// Reads the first four bytes as characters and checks them against the FCM format identifier
    /// before full parsing. Shorter input gives a shorter string to check. Null input throws inside
    /// Take, and that exception, like any other, becomes a null return.
    /// </summary>
    public virtual FcmFile? LoadFcmData(byte[] fcmData)
    {
        try
        {
            // Check FCM file format.
            if (!ScanCanvas.Fcmx.FileHeaderSection.CheckFormatIdentifier(new string(fcmData.Take(4).Select(b => (char)b).ToArray())))
            {
                return null;
            }

            // Load FCM file.
            return FcmFile.Create(fcmData);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Passes the highest FCM version the app environment reports to the exporter. Any exception is
    /// turned into a return value carrying ErrS99, so callers see an error instead of a thrown
    /// exception.
    /// </summary>
    public virtual ScanCanvas.Fcmx.FcmExportReturnValue SaveFcmData(IManager manager)
    {
        try
        {
            var existFcmMaxVersion = CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionForFCM();
            return new ScanCanvas.Fcmx.FcmxFile(manager).ToFcm(existFcmMaxVersion);
        }
        catch
        {
            return new ScanCanvas.Fcmx.FcmExportReturnValue(ScanCanvas.Fcmx.FcmExportReturnValue.ErrorCode.ErrS99);
        }
    }

    /// <summary>
    /// Starts from 12x12 portrait. Cm12x24 changes only the size, Roll changes only the size, and
    /// RollLandscape changes both size and direction. Any other mat type keeps the defaults. Size
    /// and direction are then sent as two separate events.
    /// </summary>
    private void trackExportFcmEvent(CanvasMatType type)
    {
        var size = GAConsts.GALabel_Artboard_Size_12_12;
        var direction = GAConsts.GALabel_Artboard_Direction_Port;
        switch (type)
        {
            case CanvasMatType.Cm12x24:
                size = GAConsts.GALabel_Artboard_Size_12_24;
                break;
            case CanvasMatType.Roll:
                size = GAConsts.GALabel_Artboard_Size_Roll;
                break;
            case CanvasMatType.RollLandscape:
                size = GAConsts.GALabel_Artboard_Size_Roll;
                direction = GAConsts.GALabel_Artboard_Direction_Land;
                break;
        }

        gaService.TrackEvent(GAConsts.GACategory_PC_ControlPanel_Artboard, GAConsts.GAAction_ArtboardSize, size, 1);
        gaService.TrackEvent(GAConsts.GACategory_PC_ControlPanel_Artboard, GAConsts.GAAction_Direction, direction, 1);
    }

    /// <summary>
    /// Item1 tells whether a transfer was attempted. Null data gives false with a Success status,
    /// so Item2 alone does not mean anything was sent.
    /// </summary>
    public Tuple<bool, TransferStatus> TransferUsbFile(byte[]? fcmData)
    {
        if (fcmData == null)
        {
            return new(false, TransferStatus.Success);
        }

        var result = indicatorDialogService.Show(() => Mvx.IoCProvider.Resolve<IUsbTransferService>().TransferFcmFile(fcmData));
        return new Tuple<bool, TransferStatus>(true, result);
    }

    /// <summary>
    /// Every error shown through this helper is logged under the main-screen analytics category.
    /// </summary>
    private void showError(ErrorCode errorCode)
    {
        messageDialogService.ShowError(errorCode, GAConsts.GACategory_PC_Main);
    }
}
