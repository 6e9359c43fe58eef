/*
 * Shows the standard open, save and folder dialogs, each owned by the currently active window, and
 * turns the result into plain values. File filters come from GetFilter, using the selectable file
 * kind and a display name. A cancelled dialog yields an empty list or an empty string, never null.
 * When no default name is given, the save dialog takes one from the shared FileStateManager.
 */
using RenveLor.Core.Services;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RenveLor.Core.Models;

using Application = System.Windows.Application;

namespace RenveLor.Wpf.Services
{
    public partial class FileDialogService : IFileDialogService
    {
        public List<string> ShowSelectFileDialog(SelectableFile selectableFile, bool allowMultiSelection, string filterName, string dialogTitle)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = GetFilter(selectableFile, filterName);
            dialog.Title = dialogTitle;
            dialog.Multiselect = allowMultiSelection;

            // The active window becomes the dialog's owner, so the dialog stays modal over it.
            // Each dialog method repeats this lookup.
            Window current = Application.Current.Windows.OfType<Window>()
                                              .SingleOrDefault((Window w) => { return w.IsActive; });

            // Cancel or close returns an empty list, never null.
            if (dialog.ShowDialog(current).GetValueOrDefault())
            {
                // FileNames holds every selected path, and a single entry when multiple selection
                // is off.
                return dialog.FileNames.ToList<string>();
            }

            return new List<string> { };
        }

        public string ShowSaveFileDialog(SelectableFile selectableFile, string filterName, string dialogTitle, string? defaultFileName = null)
        {
            var dialog = new SaveFileDialog();

            dialog.Filter = GetFilter(selectableFile, filterName);
            dialog.Title = dialogTitle;
            // An empty or null name falls back to the current file's name without extension.
            dialog.FileName = string.IsNullOrEmpty(defaultFileName) ? getDefaultFileName() : defaultFileName;

            Window current = Application.Current.Windows.OfType<Window>()
                                              .SingleOrDefault((Window w) => { return w.IsActive; });

            // GetValueOrDefault turns a null result into false, so it is handled the same as a
            // cancel.
            if (dialog.ShowDialog(current).GetValueOrDefault())
            {
                return dialog.FileName;
            }

            return string.Empty;
        }

        public string ShowFolderBrowserDialog(string defaultFolder, string dialogTitle)
        {
            // InitialDirectory only sets where browsing starts. The returned folder can be
            // anywhere the user navigates.
            var dialog = new OpenFolderDialog()
            {
                Title = dialogTitle,
                InitialDirectory = defaultFolder,
            };
            
            Window current = Application.Current.Windows.OfType<Window>()
                                              .SingleOrDefault((Window w) => { return w.IsActive; });

            // A folder picker is used because the WPF dialogs cannot select folders. Cancel
            // returns an empty string.
            if (dialog.ShowDialog(current) == true)
            {   
                return dialog.FolderName;
            }
            return String.Empty;
        }

        /// <summary>
        /// Each pattern ends with ';' so entries can be joined into one filter.
        /// </summary>
        static System.Collections.Generic.Dictionary<FileType, string> fileExtMap = new() {
            {FileType.Bmp, "*.bmp;" },
            {FileType.Jpeg, "*.jpg;*.jpeg;" },
            {FileType.Tiff, "*.tif;*.tiff;" },
            {FileType.Png, "*.png;" },
            {FileType.Gif, "*.gif;" },
            {FileType.Xps, "*.xps;" },
            {FileType.Pdf, "*.pdf;" },
            {FileType.Msword, "*.doc;*.docx;" },
            {FileType.Excel, "*.xls;*.xlsx;" },
            {FileType.Powerpoint, "*.ppt;*.pptx;" },
            {FileType.Text, "*.txt;*.text;" },
            {FileType.Exe, "*.exe;" },
            {FileType.Fcm, "*.fcm;" },
            {FileType.Fcmx, "*.cwprj;" },
            {FileType.Svg, "*.svg;" },
            {FileType.Dxf, "*.dxf;" },
            {FileType.Zip, "*.zip;" },
        };

        private string getDefaultFileName()
        {
            // Reads the name of the file currently open in the application, without its extension,
            // from the shared FileStateManager instance.
            return FileStateManager.Instance.CurrentFileNameWithoutExtension;
        }

        /// <summary>
        /// The callback runs even on cancel, with an empty list.
        /// </summary>
        public void ShowSelectFileDialogAndDoForTheFile(SelectableFile selectableFile, bool allowMultiSelection, string filterName, string dialogtitle, Action<List<string>> afterSelect)
        {
            // The dialog is modal, so afterSelect runs only after it closes, on the same thread,
            // with the chosen paths or an empty list.
            var filePaths = this.ShowSelectFileDialog(selectableFile, allowMultiSelection, filterName, dialogtitle);

            afterSelect(filePaths);
        }
    }
}
