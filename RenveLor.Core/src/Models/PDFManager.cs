/*
 * A singleton that asks for a save location filtered to PDF, makes sure the name ends in .pdf and
 * runs a save callback. On failure it shows an error code through IMessageDialogService. One
 * overload exports the canvas through IPDFService and may open the file afterward, as set in
 * application settings; the other takes any callback and a suggested file name.
 */
using System.Collections.Generic;
using RenveLor.Core.Services;
using ScanCanvas;
using RenveLor.Resources.Strings;
using MvvmCross;

namespace RenveLor.Core.Models
{
    public class PDFManager
    {
        protected static PDFManager instance;
        private readonly string EXTENSION_PDF = ".pdf";
        private IMessageDialogService messageDialogService;

        public static PDFManager Instance
        {
            get
            {
                return instance ?? (instance = new PDFManager());
            }
        }

        protected PDFManager()
        {
            messageDialogService = CDI.Resolve<IMessageDialogService>();
        }

        public void SelectAndSaveFile(IManager manager, PDFExportMode mode = PDFExportMode.All)
        {
            var openAfterExport = ApplicationSettingManager.Instance.Setting.OpenPDFAfterExporting;
            var result = _SelectAndSaveFile(null, (selectedFile) =>
            {
                return Mvx.IoCProvider.Resolve<IPDFService>().ExportToPDF(selectedFile, manager, mode);
            }, openAfterExport);
            
            // The result is tested as a bool. A failure without its own error code is reported as
            // E10007.
            if (!result)
            {
                ErrorCode code = result.ErrorCode ?? ErrorCode.E10007;
                messageDialogService.ShowError(code, GoogleAnalyticsConsts.GACategory_PC_Sticker);
            }
        }

        public void SelectAndSaveFile(string fileName ,System.Func<string, ReturnValue> saveFile)
        {
            var result = _SelectAndSaveFile(fileName, saveFile);
            if (!result)
            {
                ErrorCode code = result.ErrorCode ?? ErrorCode.E10007;
                messageDialogService.ShowError(code, GoogleAnalyticsConsts.GACategory_PC_SaveConfirmation);
            }
        }

        private ReturnValue _SelectAndSaveFile(string fileName, System.Func<string, ReturnValue> saveFile, bool openFile = false)
        {
            // A null callback and a cancelled dialog both return success, so no error is shown.
            if (saveFile == null)
            {
                return true;
            }

            var selectedFile = Mvx.IoCProvider.Resolve<IFileDialogService>().ShowSaveFileDialog(new SelectableFile(SelectableFileSetMode.Individual, fileTypeList), Resources.Strings.Resources.LABEL_SELECT_EXT_PDF, Resources.Strings.Resources.MESSAGE_TITLE_EXPORT_PDF_FILE_SELECT, fileName);
            if (string.IsNullOrEmpty(selectedFile))
            {
                return true;
            }
            var fileService = Mvx.IoCProvider.Resolve<IFileService>();
            try
            {
                // Any exception from appending the extension, saving or opening the file becomes
                // false. Callers then report it with their fallback code when no code is attached.
                selectedFile = fileService.AppendExtension(selectedFile, EXTENSION_PDF);
                var returnValue = saveFile(selectedFile);
                // The PDF is opened only when openFile is set and the save succeeded.
                if (openFile && returnValue)
                {
                    fileService.ShowPDF(selectedFile);
                }
                return returnValue;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// The single file type offered by the save dialog.
        /// </summary>
        static List<FileType> fileTypeList = new List<FileType>() { FileType.Pdf };
    }
}
