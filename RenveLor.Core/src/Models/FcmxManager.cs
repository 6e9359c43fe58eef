/*
 * Saves and loads the canvas project through an encrypted XML file. Saving builds an FcmxFile from
 * the manager, serializes it, AES-encrypts the text and writes the bytes. Loading reverses that,
 * decrypting and parsing inside a synchronous indicator dialog while history recording is
 * prohibited. On success, both paths add the path to the recent-files setting, save settings on a
 * background task and reset FileStateManager to an unedited state bound to that path. Before the
 * XML is read into the manager, the cutting-mat header is rewritten when the mat's area needs a
 * function that is not supported or not activated.
 */
using TORMENEX.Core.Model;
using TORMENEX.Core.Utils;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;
using MvvmCross;
using ScanCanvas;
using ScanCanvas.Fcmx;
using ScanCanvas.History;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RenveLor.Core.Models
{
    using Resources = RenveLor.Resources.Strings.Resources;

    public class FcmxManager
    {
        #region Singleton
        /// <summary>
        /// Created lazily on the first read of Instance. The constructor is protected, so only this
        /// class and its subclasses create one, and the services it resolves must already be
        /// registered when Instance is first read.
        /// </summary>
        protected static FcmxManager instance = null;
        public static FcmxManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FcmxManager();
                }
                return instance;
            }
        }
        #endregion Singleton

        /// <summary>
        /// Holds the dialog data last shown by ShowConfirmationDialogIfNeeded; each call replaces
        /// it.
        /// </summary>
        private MessageData messageData = null;

        private IMessageDialogService messageDialogService;
        private IFileService fileService;

        #region Constants
        public enum FileLoadError
        {
            None,
            FailedToLoadFile,
            FileVersionNotSupported,
            PerforatingNotActivated,
            FileUnSelected,
        }
        #endregion Constants

        #region File Extension Constants
        /// <summary>
        /// Appended through the file service to the path picked in the save dialog before writing.
        /// </summary>
        private readonly string EXTENSION_CWPRJ = ".cwprj";

        /// <summary>
        /// Both the open dialog and the save dialog filter on this single file type.
        /// </summary>
        private static List<FileType> fileTypeList = new List<FileType> { FileType.Fcmx };
        #endregion File Extension Constants

        #region Constructor

        protected FcmxManager()
        {
            messageDialogService = CDI.Resolve<IMessageDialogService>();
            fileService = Mvx.IoCProvider.Resolve<IFileService>();
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Always true, so ShowConfirmationDialogIfNeeded shows its dialog on every call.
        /// </summary>
        private bool ShouldShowConfirmationDialog()
        {
            return true;
        }

        /// <summary>
        /// Shows a three-button question. Save runs OverwriteAction, do-not-save runs
        /// NotSaveAction, and cancel runs an empty action, so the caller sees neither callback
        /// invoked.
        /// </summary>
        public void ShowConfirmationDialogIfNeeded(Action OverwriteAction, Action NotSaveAction)
        {
            if (ShouldShowConfirmationDialog())
            {
                List<MessageDialogButton> buttons = new List<MessageDialogButton>
                {
                    new MessageDialogButton(Resources.BUTTON_TITLE_FILE_SAVE, OverwriteAction, ButtonStyle.Postive),
                    new MessageDialogButton(Resources.BUTTON_TITLE_DO_NOT_SAVE, NotSaveAction, ButtonStyle.Normal),
                    new MessageDialogButton(Resources.BUTTON_TITLE_CANCEL, () => { }, ButtonStyle.Normal),
                };

                messageData = new MessageData(MessageDialogType.Question, Resources.MESSAGE_TITLE_FILE_SAVE, Resources.MESSAGE_BODY_FILE_SAVE, buttons);
                messageDialogService.Show(messageData);
            }
        }

        /// <summary>
        /// Writes the manager's current content to path. If the write fails, it shows an error and
        /// returns false, leaving the recent list and the file state as they were.
        /// </summary>
        public bool SaveFile(IManager manager, string path)
        {
            XElement xml = CreateFcmx(manager).ToXml(false);
            var FileWriter = Mvx.IoCProvider.Resolve<IAESService>();
            // The XML text, not raw bytes, goes through AES, so LoadFile must decrypt back to text
            // before parsing.
            var data = FileWriter.EncryptTextWithAES(xml.ToString());
            var res = fileService.WriteAllByte(path, data);
            if (!res)
            {
                // Falls back to E10006 when the write result carries no error code.
                messageDialogService.ShowError(res.ErrorCode ?? ErrorCode.E10006);
                return false;
            }

            // The recent-file entry is added at once, but settings are persisted on a background
            // task that is not awaited. SaveFile therefore returns before settings reach storage,
            // and a failure there is not reported here.
            ApplicationSettingManager.Instance.Setting.RecentFiles.Add(path);
            // Save setting asynchronously
            Task.Run(async () =>
            {
                await ApplicationSettingManager.Instance.SaveSettingAsync();
            });

            // Marks the document as neither new nor edited, now bound to the saved path.
            FileStateManager.Instance.SetFileState(false, path);

            return true;
        }

        /// <summary>
        /// Returns false without writing anything when the dialog is cancelled or yields an empty
        /// path.
        /// </summary>
        public bool SelectAndSaveFile(IManager manager)
        {
            var saveFilePath = Mvx.IoCProvider.Resolve<IFileDialogService>().ShowSaveFileDialog(new SelectableFile(SelectableFileSetMode.Individual, fileTypeList), Resources.LABEL_SELECT_EXT_FCMX, Resources.MESSAGE_TITLE_SAVE_CWPRJ_FILE_SELECT, null);
            if (string.IsNullOrEmpty(saveFilePath))
            {
                return false;
            }

            // The .cwprj extension is applied before saving, and the result of SaveFile is
            // returned as is.
            saveFilePath = fileService.AppendExtension(saveFilePath, EXTENSION_CWPRJ);
            return SaveFile(manager, saveFilePath);
        }

        /// <summary>
        /// Header text fields are left empty. The thumbnail has a MaxSize of 512 with border color
        /// 0 and align marks hidden, and the app version and platform of the saving side are
        /// stamped in.
        /// </summary>
        private FcmxFile CreateFcmx(IManager manager)
        {
            return new FcmxFile(manager)
            {
                FileHeaderSection =
                {
                    SelectLabelName = "",
                    DesignName = "",
                    AuthorName = "",
                    CopyrightNotice = "",
                    ThumbnailImage = manager.ThumbnailCreator.CreateFCMXThumbnail(new ThumbnailSetting()
                    {
                        MaxSize = 512,
                        BorderColor = 0,
                        AlignMarkVisible = false,
                    }),
                    SaveMachineVer = CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionForFCM(),
                    SaveOsVer = CDI.Resolve<IApplicationEnvironmentService>().GetPlatform(),
                }
            };
        }

        /// <summary>
        /// Returns FileUnSelected in two cases: when the dialog does not yield exactly one path
        /// (none or several), and when ApplicationManager refuses to close the current document.
        /// Callers cannot tell those two cases apart.
        /// </summary>
        public FileLoadError SelectAndLoadFile(IManager manager)
        {
            var openFilePaths = Mvx.IoCProvider.Resolve<IFileDialogService>().ShowSelectFileDialog(new SelectableFile(SelectableFileSetMode.Individual, fileTypeList), false, Resources.LABEL_SELECT_EXT_FCMX, Resources.MESSAGE_TITLE_OPEN_CWPRJ_FILE_SELECT);

            if (openFilePaths.Count != 1)
            {
                return FileLoadError.FileUnSelected;
            }

            // Asked before loading, so that the current document's close check runs first;
            // FileStateManager registers its CanCloseFile on CanCloseFunction.
            if (ApplicationManager.Instance.CanClose())
            {
                var openFilePath = openFilePaths.FirstOrDefault();
                return LoadFile(manager, openFilePath);
            }
            else
            {
                return FileLoadError.FileUnSelected;
            }
        }

        /// <summary>
        /// Load manager data from file
        /// </summary>
        /// <param name="manager">Manager which data will be loaded</param>
        /// <param name="filePath">Path of the file to be loaded</param>
        public virtual FileLoadError LoadFile(IManager manager, string filePath)
        {
            // Returns FailedToLoadFile for a missing path; the same test is made again once the
            // view-update timing range is open.
            if (!fileService.ExistFile(filePath))
            {
                return FileLoadError.FailedToLoadFile;
            }

            // Every return below happens inside this using block, so the range is disposed on each
            // outcome.
            using (var sw = new ViewUpdateTimingManager.ViewUpdateTimingRangeManager())
            {
                if (!fileService.ExistFile(filePath))
                {
                    return FileLoadError.FailedToLoadFile;
                }

                var fileReader = Mvx.IoCProvider.Resolve<IAESService>();
                var encryptedData = fileService.ReadAllByte(filePath);
                // Yields the XML text that SaveFile encrypted.
                var fcmxText = fileReader.DecryptToTextWithAES(encryptedData);

                // The selection is cleared before the new content is read in.
                manager.SelectionImpl.ClearSelection();
                var result = LoadFromXml(fcmxText, manager);
                // Only a successful load updates recent files and the file state. Errors are
                // passed back unchanged and leave the current path as it was.
                if (result == FileLoadError.None)
                {
                    ApplicationSettingManager.Instance.Setting.RecentFiles.Add(filePath);
                    // Save setting asynchronously
                    Task.Run(async () =>
                    {
                        await ApplicationSettingManager.Instance.SaveSettingAsync();
                    });

                    FileStateManager.Instance.SetFileState(false, filePath);

                    return FileLoadError.None;
                }
                else
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// Runs the parse synchronously under the indicator dialog with history prohibited, and
        /// returns the callback's FileLoadError. Each failure path cancels the history manager.
        /// Only an exception also cancels the prohibit scope, so its Dispose unprohibits with false
        /// instead of true.
        /// </summary>
        private FileLoadError LoadFromXml(string fcmxText, IManager manager)
        {
            return CDI.Resolve<IIndicatorDialogService>().ShowSynchronously(() =>
            {
                using (var hm = new HistoryProhibitManager(manager.HistoryManager))
                {
                    try
                    {
                        // Any parse or load exception lands in the catch and yields
                        // FailedToLoadFile.
                        XElement xml = XElement.Parse(fcmxText);

                        // Before load FCMX
                        updateCutDataHeaderSectionIfNeed(xml);

                        var fcmx = new FcmxFile(manager);
                        fcmx.FromXml(xml, true);

                        // If version is not supported
                        if (!fcmx.FileHeaderSection.CheckVersion())
                        {
                            // The version is known only after FromXml has read the header into the
                            // manager, which is why rejection also cancels the history manager.
                            manager.HistoryManager.Cancel();
                            return FileLoadError.FileVersionNotSupported;
                        }

                        // When perforating is not activated, any loaded free-form object marked
                        // IsPierce rejects the whole file.
                        if (!CanvasAccessUtil.ActivatedPerforating)
                        {
                            if (manager.GetAllObjects<IFreeForm>().Any(o => o.IsPierce))
                            {
                                manager.HistoryManager.Cancel();
                                return FileLoadError.PerforatingNotActivated;
                            }
                        }

                        // Without print-to-cut activation the file still loads, but align marks
                        // are hidden.
                        if (!CanvasAccessUtil.ActivatedPrintToCut)
                        {
                            manager.CanvasManager.AlignMarkVisible = false;
                        }

                        return FileLoadError.None;
                    }
                    catch
                    {
                        manager.HistoryManager.Cancel();
                        hm.Cancel();
                        return FileLoadError.FailedToLoadFile;
                    }
                }
            });
        }

        /// <summary>
        /// Edits the parsed XML in place; it must run before FromXml reads it. It returns without
        /// change in these cases: CutDataHeaderSection or CuttingMatID is missing or empty, the
        /// area type is not a listed one, the area's function is supported and activated, or a size
        /// node is missing. Otherwise CuttingMatID becomes 0 and the sizes get fixed values. For
        /// example, this happens for a Tiling mat while the vinyl blade is not activated. Any
        /// exception is swallowed, and loading goes on.
        /// </summary>
        private void updateCutDataHeaderSectionIfNeed(XElement xml)
        {
            try
            {
                XElement matNode = xml.Descendants(XName.Get("CutDataHeaderSection")).FirstOrDefault();
                XElement node = matNode?.Element(XName.Get("CuttingMatID"));
                if (string.IsNullOrEmpty(node?.Value))
                {
                    return;
                }
                // The mat ID text is converted to an integer and cast to CanvasMatType, then
                // mapped to an area type that selects which function check applies.
                var matType = (CanvasMatType)FcmxUtil.ToInt(node.Value);
                var area = CanvasAreaSizeManager.Instance.GetAreaTypeFromCanvasType(matType);
                switch (area)
                {
                    // Sheet-sized and free areas keep their mat only when print-to-cut is both
                    // supported by the device and activated.
                    case CanvasAreaType.A4:
                    case CanvasAreaType.Letter:
                    case CanvasAreaType.PostCard:
                    case CanvasAreaType.A3:
                    case CanvasAreaType.Ledger:
                    case CanvasAreaType.Free:
                        if (CDI.Resolve<ISupportFunctionService>().IsPrintToCutSupported() && CanvasAccessUtil.ActivatedPrintToCut)
                        {
                            return;
                        }
                        else
                        {
                            break;
                        }
                    // Tiling keeps its mat only with vinyl blade support and activation.
                    case CanvasAreaType.Tiling:
                        if (CDI.Resolve<ISupportFunctionService>().IsVinylBladeSupported() && CanvasAccessUtil.ActivatedVinylBlade)
                        {
                            return;
                        }
                        else
                        {
                            break;
                        }
                    // Roll feeder areas keep their mat only with roll feeder support and
                    // activation.
                    case CanvasAreaType.RollFeeder:
                        if (CDI.Resolve<ISupportFunctionService>().IsRollFeederSupported() && CanvasAccessUtil.ActivatedRollFeeder)
                        {
                            return;
                        }
                        else
                        {
                            break;
                        }
                    // Area types not listed above keep their saved mat unchanged.
                    default:
                        return;
                }
                // Reset the cutting mat and its area size to the default.
                XElement widthNode = matNode.Element(XName.Get("CuttingAreaWidth"));
                XElement heightNode = matNode.Element(XName.Get("CuttingAreaHeight"));
                if (widthNode == null || heightNode == null)
                {
                    return;
                }

                // All three values are written only after both size nodes were found, so the
                // header is never left half reset.
                node.SetValue("0");
                widthNode.SetValue("29667");
                heightNode.SetValue("29880");
            }
            catch { }
        }
        #endregion Public Methods
    }
}
