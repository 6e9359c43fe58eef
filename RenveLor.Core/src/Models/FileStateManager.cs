/*
 * Tracks which file the open document belongs to, whether it is new, and whether it has been
 * edited since it was last created, loaded or saved. FileStateUpdated is raised each time that
 * state is reset. SetManager hooks history changes to set the edited flag and registers a close
 * check that offers to save edited work. Close removes both handlers.
 */
using TORMENEX.Core.Model;
using ScanCanvas;
using ScanCanvas.History;
using System;
using System.IO;
using ScanCanvas.Structures;

namespace RenveLor.Core.Models
{
    using Resources = RenveLor.Resources.Strings.Resources;

    public class FileStateManager
    {
        #region Singleton
        private static FileStateManager instance = null;
        public static FileStateManager Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new FileStateManager();
                }
                return instance;
            }
        }
        #endregion Singleton

        public string CurrentFilePath { get; private set; }
        public string CurrentFileName
        {
            // A null path means an unsaved document, which is shown under the localized new-file
            // title.
            get { return CurrentFilePath == null ? NewFileName : Path.GetFileName(CurrentFilePath); }
        }

        public static string NewFileName
        {
            get { return Resources.TITLE_NEW_FILE; }
        }

        public string CurrentFileNameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(CurrentFileName); }
        }
        public bool IsNewCreate { get; private set; }
        public bool IsEdited { get; private set; }

        public IManager Manager { get; private set; }

        public event Action FileStateUpdated;

        private FileStateManager()
        {
        }

        /// <summary>
        /// Must run before Close or CanCloseFile use Manager. Calling it twice without Close
        /// subscribes both handlers twice.
        /// </summary>
        public void SetManager(IManager manager)
        {
            Manager = manager; 
            Manager.HistoryManager.Changed += HistoryManager_Changed;
            ApplicationManager.Instance.CanCloseFunction += CanCloseFile;
        }

        void HistoryManager_Changed(object sender, HistoryChangedEventArgs e)
        {
            // Only ever sets the flag. A change that leaves the history empty does not set it, and
            // nothing here clears it; only SetFileState does.
            if (!(sender as HistoryManager).IsEmpty)
            {
                IsEdited = true;
            }
        }

        public void SetFileState(bool isNewCreate, string loadedFilePath = null)
        {
            IsNewCreate = isNewCreate;
            IsEdited = false;
            CurrentFilePath = loadedFilePath;
            FileStateUpdated?.Invoke();
        }

        /// <summary>
        /// An unedited document closes at once. Otherwise close is captured by the dialog
        /// callbacks. Overwrite sets it to the save result, using save-as for a new document and
        /// the current path otherwise. Do-not-save sets it to true, and cancel leaves it false.
        /// </summary>
        private bool CanCloseFile()
        {
            bool close = !IsEdited;
            if (!close)
            {
                FcmxManager.Instance.ShowConfirmationDialogIfNeeded(() =>
                {
                    // Overwrite
                    if (IsNewCreate)
                    {
                        close = FcmxManager.Instance.SelectAndSaveFile(Manager);
                    }
                    else
                    {
                        close = FcmxManager.Instance.SaveFile(Manager, CurrentFilePath);
                    }
                }, () =>
                {
                    // Not Save
                    close = true;
                });
            }
            
            return close;
        }

        public void Close()
        {
            Manager.HistoryManager.Changed -= HistoryManager_Changed;
            ApplicationManager.Instance.CanCloseFunction -= CanCloseFile;
        }
    }
}
