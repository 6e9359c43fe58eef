/*
 * Saves and loads the whole canvas document: to and from FCMX XML, to the binary FCM export, and
 * from a parsed FCM file, with CheckFcm as a dry run of the export checks. Saving gathers the file
 * header, cut data and editor sections from the manager through the section classes. Loading
 * clears the editor state, rebuilds the layers and canvas type, then applies two canvas flags.
 * Both load paths turn off history and ignore GroupSelect messages, then undo both in finally. The
 * static IsLoadAsync switches on NeedDoEvents during loads and sends Invoke through the UI
 * context.
 */
using ScanCanvas.Figure;
using Fcmxcore;
using System.Xml.Linq;
using System;
using System.Linq;
using ScanCanvas.EditMode;
using ScanCanvas.Geometry;

namespace ScanCanvas.Fcmx
{
    public class FcmxFile
    {
        #region プロパティ

        /// <summary>
        /// Replaced with the header read from the file on each FromXml or FromFcm call.
        /// </summary>
        public FileHeaderSection FileHeaderSection { get; private set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// The manager is kept for every later save, load and check. A fresh header is used until a
        /// load replaces it.
        /// </summary>
        public FcmxFile(IManager manager)
        {
            this.manager = manager;

            this.FileHeaderSection = new FileHeaderSection();
        }

        #endregion

        /// <summary>
        /// The image cache scope covers the whole serialization. The XML string is then parsed into
        /// an XElement.
        /// </summary>
        public XElement ToXml(bool cache = false)
        {
            using (ImageCacheManager.UseCache(cache))
            {
                return XElement.Parse(this.ToFCMX());
            }
        }

        public string ToFCMX()
        {
            ThumbnailBlockSize thumbnailBlockSize = FileHeaderSection.GetThumbnailBlockSize(this.manager.CanvasManager.Type);

            // The child angles are reset only when something is selected and the selection group
            // is rotated. Otherwise the document is written as it is.
            bool needResetChildAngle = this.manager.SelectionManager.Items.Count > 0 && this.manager.SelectionManager.SelectionGroup.Angle != 0;
            if (!needResetChildAngle)
            {
                return InnerToXml(thumbnailBlockSize);
            }

            // The backup must be taken before ResetChildrenAngle, so that Restore can bring back
            // the items' state from before the reset.
            var backup = new FcmxBackupObject(this.manager.SelectionManager.Items);
            double orgAngle = this.manager.SelectionManager.SelectionGroup.Angle;
            this.manager.SelectionManager.SelectionGroup.ResetChildrenAngle();
            try
            {
                return InnerToXml(thumbnailBlockSize);
            }
            finally 
            {
                // Runs even if serialization throws. The group angle is set back first, then the
                // item backup is restored.
                this.manager.SelectionManager.SelectionGroup.Angle = orgAngle;
                backup.Restore();
            }
        }

        /// <summary>
        /// The file header section depends on the thumbnail block size chosen from the canvas type.
        /// The cut data and editor sections are read directly from the manager.
        /// </summary>
        private string InnerToXml(ThumbnailBlockSize blockSize)
        {
            var data = new FcmxData
            {
                FileHeader = this.FileHeaderSection.ToXml(blockSize),
                CutData = FcmxCutDataSection.ToXml(this.manager),
                Editor = FcmxEditorSection.ToXml(this.manager),
            };

            return FCM.Core.FCMXData.ToXml(data);
        }

        /// <summary>
        /// Builds the piece table without writing a file and reports only ErrS01 (no pieces) and
        /// ErrS05 (a visible pierce object on a roll feeder mat). The out-of-area and overlap
        /// counts are passed as 0, so those counts are not reported here the way ToFcm reports
        /// them.
        /// </summary>
        public FcmExportReturnValue CheckFcm()
        {
            int invisibleCount, lockedCount, imageCount, removePathCount, outOfAreaCount, overlapMarkCount, totalNumberOfAllPieces;
            var pieceTableHeader = createPieceTableHeader(out invisibleCount, out lockedCount, out imageCount, out removePathCount, out outOfAreaCount, out overlapMarkCount, out totalNumberOfAllPieces);
            var result = new FcmExportReturnValue(null, totalNumberOfAllPieces, removePathCount, invisibleCount, lockedCount, imageCount, 0, 0);

            if (result.PieceCount < 1)
            {
                result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS01);
            }
            // For either roll feeder mat type, any visible free form with IsPierce set adds
            // ErrS05.
            if (manager.CanvasManager.Type == CanvasMatType.RollFeederP || manager.CanvasManager.Type == CanvasMatType.RollFeederL)
            {
                if (manager.GetAllObjects<IFreeForm>().Any(o => o.IsPierce && o.Visible))
                {
                    result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS05);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the forms from the selected layer. GetFreeFormList fills five of the counts,
        /// GetFormForFCM fills the removed-path count and the total piece count for the FCM mat
        /// type, and FcmxPieceTable.ToFcm builds the header from them.
        /// </summary>
        Fcmcore.SaveFcmData.Types.PieceTableHeaderSection createPieceTableHeader(out int invisibleCount, out int lockedCount, out int imageCount, out int removePathCount, out int outOfAreaCount, out int overlapMarkCount, out int totalNumberOfAllPieces)
        {
            return FcmxPieceTable.ToFcm(FcmxPieceSectionData.GetFormForFCM(FcmxPieceSectionData.GetFreeFormList(manager, manager.LayerManager.Selected, out invisibleCount, out lockedCount, out imageCount, out outOfAreaCount, out overlapMarkCount),
                manager.CanvasManager.TypeForFCM, out removePathCount, out totalNumberOfAllPieces), manager.CanvasManager.NeedAdjustPosition, totalNumberOfAllPieces);
        }

        /// <summary>
        /// Static, so it is shared by every FcmxFile and applies to all loads and Invoke calls
        /// while it is set.
        /// </summary>
        public static bool IsLoadAsync { get; set; }

        /// <summary>
        /// FCM化
        /// </summary>
        public FcmExportReturnValue ToFcm(uint machineVer)
        {
            var fcm = new Fcmcore.SaveFcmData();

            var thumbnail = this.manager.ThumbnailCreator.CreateFCMThumbnail();

            int invisibleCount, lockedCount, imageCount, removePathCount, outOfAreaCount, overlapMarkCount, totalNumberOfAllPieces;
            var fileHeader = FileHeaderSection.ToFcm(machineVer, thumbnail, this.manager.CanvasManager);
            fcm.FileHeader = fileHeader;

            // The cut header uses TypeForFCM and AlignMarkActuallyVisible, which may differ from
            // the editor's Type and AlignMarkVisible.
            var cutDataHeader = FcmxCutDataHeaderSection.ToFcm(this.manager.CanvasManager.TypeForFCM, this.manager.CanvasManager.CanvasBack.CurrentSizeInfo, this.manager.CanvasManager.AlignMarkActuallyVisible);
            fcm.CutDataHeader = cutDataHeader;

            var pieceTableHeader = createPieceTableHeader(out invisibleCount, out lockedCount, out imageCount, out removePathCount, out outOfAreaCount, out overlapMarkCount, out totalNumberOfAllPieces);
            fcm.PieceTableHeader = pieceTableHeader;
            var mem = FCM.Core.FcmData.SaveFCM(fcm);

            var result = new FcmExportReturnValue(mem, totalNumberOfAllPieces, removePathCount, invisibleCount, lockedCount, imageCount, outOfAreaCount, overlapMarkCount);

            // Any piece outside the area or any overlapping mark adds ErrS02.
            if (outOfAreaCount > 0 || overlapMarkCount > 0)
            {
                result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS02);
            }
            if (result.PieceCount < 1)
            {
                result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS01);
            }
            // The limit is strict: 900 pieces pass and 901 fail.
            if (result.PieceCount > FcmxFile.FCM_PIECE_LIMIT)
            {
                result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS04);
            }
            if (manager.CanvasManager.Type == CanvasMatType.RollFeederP || manager.CanvasManager.Type == CanvasMatType.RollFeederL)
            {
                if (manager.GetAllObjects<IFreeForm>().Any(o => o.IsPierce && o.Visible))
                {
                    result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS05);
                }
            }
            // The serialized data may be at most FCM_FILESIZE_LIMIT in mem.Length units, so
            // 1045682 passes and 1045683 adds ErrS03.
            if (mem.Length > FcmxFile.FCM_FILESIZE_LIMIT)
            {
                result.AddErrorCode(FcmExportReturnValue.ErrorCode.ErrS03);
            }

            return result;
        }

        /// <summary>
        /// The container is written to a string and parsed again by the string overload.
        /// </summary>
        public void FromXml(XContainer element, bool clearImage = true)
        {
            FromXml(element.ToString(), clearImage);
        }

        public void FromXml(string xml, bool clearImage = true)
        {
            // History recording and GroupSelect messages are turned off for the whole load, so
            // that rebuilding objects does not record undo steps or fire group selection. The
            // finally block turns both back on in the reverse order.
            manager.HistoryManager.Prohibit(true);
            manager.MessageCenter.AddIgnore((int)EditModeMessageId.GroupSelect);

            if (IsLoadAsync)
            {
                manager.MessageCenter.NeedDoEvents = true;
            }

            try
            {
                InnerFromXml(xml, clearImage);
            }
            finally
            {
                if (IsLoadAsync)
                {
                    manager.MessageCenter.NeedDoEvents = false;
                }
                manager.MessageCenter.RemoveIgnore((int)EditModeMessageId.GroupSelect);
                manager.HistoryManager.Unprohibit(true);
            }
        }

        /// <summary>
        /// Closes text editing, the group editor, the selection and the element mode before
        /// clearing layers and groups. The canvas image is cleared only when clearImage is true.
        /// </summary>
        void InnerFromXml(string xml, bool clearImage)
        {
            manager.TextObjectImpl.EndTextEdit();
            manager.EditModeManager.EndGroupEditor();
            manager.SelectionManager.Clear();
            manager.ElementManager.EndMode();
            manager.LayerManager.Clear();
            manager.GroupManager.Clear();
            if (clearImage)
            {
                manager.CanvasManager.ClearImage();
            }

            var fcmx = FCM.Core.FCMXData.FromXml(xml);

            // The header is read first, then the cut data rebuilds the layers and sets the canvas
            // type. The editor section is parsed last, but only its NeedAdjustPosition and
            // AlignMarkVisible values are applied.
            this.FileHeaderSection = this.FileHeaderSection.FromXml(fcmx.FileHeader);
            FcmxCutDataSection.FromXml(manager, this, fcmx.CutData);

            var editor = FcmxEditorSection.FromXml(manager, fcmx.Editor);

            manager.CanvasManager.NeedAdjustPosition = editor.EditorCanvasSection.NeedAdjustPosition;
            manager.CanvasManager.AlignMarkVisible = editor.EditorCanvasSection.AlignMarkVisible;
        }



       /// <summary>
       /// If the file reports a read error, nothing is loaded, and the current document is not
       /// cleared here either. NeedAdjustPosition is only ever set to true here; it is never reset
       /// to false.
       /// </summary>
       public void FromFcm(Fcm.FcmFile fcmFile)
        {
            if (IsLoadAsync)
            {
                manager.MessageCenter.NeedDoEvents = true;
            }

            manager.MessageCenter.AddIgnore((int)EditModeMessageId.GroupSelect);
            this.manager.HistoryManager.Prohibit(true);
            try
            {
                if (!fcmFile.IsReadError)
                {
                    this.FileHeaderSection = FileHeaderSection.FromFcm(fcmFile.FileHeader);
                    FcmxCutDataSection.FromFcm(this.manager, this, fcmFile.CutData, fcmFile.IsRollFeeder);

                    if (fcmFile.IncludeNeedAdjustPosition)
                    {
                        manager.CanvasManager.NeedAdjustPosition = true;
                    }
                }
            }
            finally
            {
                this.manager.HistoryManager.Unprohibit(true);
                manager.MessageCenter.RemoveIgnore((int)EditModeMessageId.GroupSelect);

                if (IsLoadAsync)
                {
                    manager.MessageCenter.NeedDoEvents = false;
                }

            }
        }

        /// <summary>
        /// Copies the saved display settings onto the canvas manager. The grid size is set in sc
        /// units before the grid size unit is set.
        /// </summary>
        void RestoreCanvas(FcmxEditorCanvasSection canvasSection)
        {
            manager.CanvasManager.ScalePercent = canvasSection.ScalePercent;
            manager.CanvasManager.GridVisible = canvasSection.GridVisible;
            manager.CanvasManager.CutAreaVisible = canvasSection.CutAreaVisible;
            manager.CanvasManager.MatVisible = canvasSection.MatVisible;
            manager.CanvasManager.SetGridSize(canvasSection.GridSize, UnitConverter.Unit.sc);
            manager.CanvasManager.GridSizeUnit = canvasSection.GridSizeUnit;
            manager.CanvasManager.GridColor = canvasSection.GridColor;
            manager.CanvasManager.AlignMarkVisible = canvasSection.AlignMarkVisible;
        }

        /// <summary>
        /// Closes any group editor that is open, then reopens the saved group when its id is not
        /// NoGroupId and the group still exists. An id that is no longer found leaves no group
        /// open.
        /// </summary>
        void SelectEditingGroup(FcmxEditorGroupSelection editorGroupSelection)
        {
            var editMode = this.manager.EditModeManager;
            if (editMode.EditMode.Group != null)
            {
                editMode.EndGroupEditor();
            }

            if (editorGroupSelection.GroupId != FcmxEditorGroupSelection.NoGroupId)
            {
                var group = this.manager.GroupManager.Find(editorGroupSelection.GroupId);
                if (group != null)
                {
                    editMode.StartGroupEditor(group, true);
                }
            }
        }

        /// <summary>
        /// Clears the selection, and returns with nothing selected when no layer is selected. Ids
        /// that no longer resolve are skipped. The saved angle is set after all objects are
        /// selected, and the selection state is then refreshed.
        /// </summary>
        void SelectObject(System.Collections.Generic.List<int> selectedObjectIDList, double angle)
        {
            this.manager.SelectionManager.Clear();

            if (this.manager.LayerManager.Selected == null)
            {
                return;
            }

            foreach (int objectId in selectedObjectIDList)
            {
                var obj = GetObjectById(objectId);
                if (obj != null)
                {
                    this.manager.SelectionManager.SelectAndEdit(obj);
                }
            }

            this.manager.SelectionManager.SelectionGroup.Angle = angle;
            this.manager.SelectionManager.UpdateSelectionState();
            this.manager.SelectionManager.Update();
        }

        /// <summary>
        /// Looks first for a group with this id, then among the children of the group being edited,
        /// or among the selected layer's items when no group is being edited. The last lookup needs
        /// LayerManager.Selected to be non-null, which SelectObject checks before calling this.
        /// </summary>
        IScanCanvasObject GetObjectById(int objectId)
        {
            var group = this.manager.GroupManager.Find(objectId);
            if (group != null)
            {
                return group;
            }

            var editGroup = this.manager.EditModeManager.EditMode.Group;
            if (editGroup != null)
            {
                var child = editGroup.Items.Find(objectId);
                if (child != null)
                {
                    return child;
                }
            }
            else
            {
                var obj = this.manager.LayerManager.Selected.Items.Find(objectId);
                if (obj != null)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Visits every object and calls UpdateFigurePoint on each one that is a free form.
        /// </summary>
        void UpdateFreeFormInGroup()
        {
            this.manager.GetAllObjects(obj =>
            {
                var freeform = obj.AsFreeForm();
                if (freeform != null)
                {
                    freeform.UpdateFigurePoint();
                }
            });
        }

        #region 実行判定

        /// <summary>
        /// Export limits used by ToFcm: ErrS04 is added above this many pieces, and ErrS03 above
        /// FCM_FILESIZE_LIMIT.
        /// </summary>
        const int FCM_PIECE_LIMIT = 900;
        const long FCM_FILESIZE_LIMIT = 1045682;

        #endregion

        IManager manager;
        /// <summary>
        /// During an async load the action is sent through the UI context. Otherwise it runs at
        /// once on the calling thread.
        /// </summary>
        internal void Invoke(Action action)
        {
            if (IsLoadAsync)
            {
                manager.UIContext.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
