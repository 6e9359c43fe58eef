/*
 * Describes one tile of a tiled FCM export: its grid position, base name, thumbnail, export result
 * and error codes. At construction, the tiling errors are turned into ErrorCode values through
 * CanvasWorkspaceError.GetError. When an export result is present, its warnings and errors are
 * added too, with duplicates dropped. Codes E10003 and E10004 are reported as errors and every
 * other code as a warning, and each message is prefixed with the tile's file name. The extension
 * methods combine those messages across a list of tiles and report whether any tile's export
 * succeeded.
 */
namespace RenveLor.Core.DisplayObjects
{
    using RenveLor.Core.Models;
    using MvvmCross.ViewModels;
    using ScanCanvas.Figure;
    using ScanCanvas.Fcmx;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TilingFCMDisplayObject : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// The codes that ErrorMessage keeps and WarningMessage excludes.
        /// </summary>
        private static readonly IList<ErrorCode> ErrorFilter = new List<ErrorCode> { ErrorCode.E10003, ErrorCode.E10004 };
        private int col;
        private int row;
        private string name;

        public string ThumbnailImage { get; set; }
        public FcmExportReturnValue FcmRet { get; set; }
        private List<FreeFormCombinerError> TilingError { get; }
        private IList<ErrorCode> CanvasWorkspaceErrors { get; }

        public TilingFCMDisplayObject(string name, int column, int row, List<FreeFormCombinerError> error, string thumbnail = null, FcmExportReturnValue fcmRet = null)
        {
            this.col = column;
            this.row = row;
            this.name = name;
            this.FcmRet = fcmRet;
            this.ThumbnailImage = thumbnail;
            this.TilingError = error;
            // The error list is built once here, so a later assignment to FcmRet does not change
            // WarningMessage or ErrorMessage.
            this.CanvasWorkspaceErrors = this.initErrors();
        }

        /// <summary>
        /// Write-only. It notifies FileName because FileName is built from this name.
        /// </summary>
        public string Name
        {
            set
            {
                this.name = value;
                this.RaisePropertyChanged(()=>this.FileName);
            }
        }
        public string FileName
        {
            get { return GetFileName(this.name, this.col, this.row); }
        }

        private static string GetFileName(string name, int column, int row)
        {
            // The row becomes a letter counted from 'A', and the column is shown 1-based with two
            // digits. Row 1, column 0 and name "logo" give "B01_logo.fcm".
            char rowAlphabet = (char)('A' + row);
            return $"{rowAlphabet}{(column + 1):00}_{name}.fcm";
        }
        /// <summary>
        /// True only when both column and row match this tile's position.
        /// </summary>
        public bool Check(int col, int row)
        {
            return this.col == col && this.row == row;
        }

        public bool HasWarning
        {
            get { return !string.IsNullOrEmpty(this.WarningMessage); }
        }

        private IList<ErrorCode> initErrors()
        {
            // Union removes duplicate codes, so a code reported both by tiling and by the export
            // appears once.
            IEnumerable<ErrorCode> errors = this.TilingError.Select(CanvasWorkspaceError.GetError);
            if (this.FcmRet != null)
            {
                errors = errors.Union(this.FcmRet.Warnings.Select(CanvasWorkspaceError.GetError)).Union(this.FcmRet.Errors.Select(CanvasWorkspaceError.GetError));
            }
            return errors.ToList();
        }

        public string WarningMessage
        {
            get
            {
                // Every code except E10003 and E10004 counts as a warning. With no such codes the
                // property returns an empty string, which makes HasWarning false.
                var warningFilter = this.CanvasWorkspaceErrors.Except(TilingFCMDisplayObject.ErrorFilter);
                if (warningFilter.Count() != 0)
                {
                    return this.AppendFileName(CanvasWorkspaceError.ConcatTilingErrors(warningFilter));
                }
                return string.Empty;
            }
        }

        public string ErrorMessage
        {
            get
            {
                var errorFilter = this.CanvasWorkspaceErrors.Intersect(TilingFCMDisplayObject.ErrorFilter);
                if (errorFilter.Count() != 0)
                {
                    return this.AppendFileName(CanvasWorkspaceError.ConcatTilingErrors(errorFilter));
                }
                return string.Empty;
            }
        }

        private string AppendFileName(string message)
        {
            // Puts the file name and a colon on its own line above the message, for example
            // "B01_logo.fcm:" followed by the joined codes.
            return $"{this.FileName}:{Environment.NewLine}{message}";
        }
    }

    public static class TilingFCMDisplayObjectExtension {

        public static string GetWarning(this List<TilingFCMDisplayObject> result)
        {
            // Joins the non-empty warning messages of all tiles with newlines and trims the ends.
            // An empty list or a list with no warnings gives an empty string.
            return string.Join(Environment.NewLine, result.Select(res => res.WarningMessage).Where(str => !string.IsNullOrEmpty(str))).Trim();
        }

        public static string GetError(this List<TilingFCMDisplayObject> result)
        {
            return string.Join(Environment.NewLine, result.Select(res => res.ErrorMessage).Where(str => !string.IsNullOrEmpty(str))).Trim();
        }
        public static bool HasResult(this List<TilingFCMDisplayObject> result)
        {
            // True when at least one tile has an export result whose Success is true. A tile with
            // a null FcmRet counts as false.
            return result.Any(res => res.FcmRet?.Success ?? false);
        }
    }
}
