/*
 * Wraps a ScanCanvas TileSetting and runs a tiling workflow on a canvas manager. GetTiledFCMFiles
 * switches the canvas to the tile size, cuts the visible free forms into one FCM per grid cell
 * with a thumbnail each, then puts the canvas back. GetTilingThumbnail takes that result and draws
 * overlap strips and grey failed cells on a temporary layer to give a preview of the whole layout.
 * ExportTilingFiles writes setting.bin and each successful FCM to a chosen folder. Both canvas
 * methods turn messages off while they work and cancel history before returning.
 */
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using ScanCanvas.Fcmx;
using ScanCanvas.Tiling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenveLor.Core.Models
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class TilingSettingManager
    {
        #region プロパティ

        /// <summary>
        /// Created once in the constructor and never replaced; every public property reads and
        /// writes through to it.
        /// </summary>
        ScanCanvas.Tiling.TileSetting TileSetting
        {
            get;
        }

        public CanvasAreaType TilingSize
        {
            get { return CanvasAreaSizeManager.Instance.GetAreaTypeFromCanvasType(TileSetting.TilingSize); }
            // The setter always converts with Portrait direction, so the direction of the value
            // read back comes from the stored mat type, not from the caller.
            set { TileSetting.TilingSize = CanvasAreaSizeManager.Instance.ConvertToCanvasMatType(value, CanvasAreaDirection.Portrait); }
        }
        public string FileName
        {
            get { return TileSetting.FileName; }
            set { TileSetting.FileName = value; }
        }
        public double Overlap
        {
            get { return TileSetting.Overlap; }
            set { TileSetting.Overlap = value; }
        }
        public bool AddWeedingBox
        {
            get { return TileSetting.AddWeedingBox; }
            set { TileSetting.AddWeedingBox = value; }
        }
        /// <summary>
        /// Reads as null whenever AddWeedingBox is false, and assignments are then ignored. While
        /// it is true, the value must not be null because .Value is read. GetTiledFCMFiles passes
        /// this value to TilingCreator, so turning the box off passes null.
        /// </summary>
        public double? WeedingSpacing
        {
            get { return AddWeedingBox ? (double?)TileSetting.WeedingSpacing : null; }
            set
            {
                if (AddWeedingBox)
                {
                    TileSetting.WeedingSpacing = (double)value.Value;
                }
            }
        }

        #endregion

        #region メソッド

        public TilingSettingManager()
        {
            TileSetting = new ScanCanvas.Tiling.TileSetting();
        }

        public bool CheckSetting(ScanCanvas.IManager manager)
        {
            return TileSetting.CheckSetting(manager);
        }

        /// <summary>
        /// Returns the thumbnail string for the whole tiled area. Each cell of the grid that has no
        /// entry in tilingResult, or whose FcmRet is null, is shaded grey. The shapes it adds live
        /// on a temporary layer that is removed before it returns.
        /// </summary>
        public string GetTilingThumbnail(ScanCanvas.IManager manager, List<TilingFCMDisplayObject> tilingResult, int size)
        {
            // These bounds are used twice: as the area of the thumbnail, and as the offset for the
            // effect shapes, whose rects are relative to them.
            var fcmRect = ScanCanvas.Tiling.TileSetting.GetBoundsForFcm(manager);
            using (new ScanCanvas.Canvas.CanvasSettingOnZoom(manager.CanvasManager))
            using (new HistoryProhibitManager(manager.HistoryManager))
            {
                manager.ClearSelection();
                manager.MessageCenter.Enabled = false;
                var tilingLayer = manager.LayerManager.Create("_Thumbnail_");

                var tilingCounts = TileSetting.GetTilingCount(manager);
                var rollHeight = TileSetting.GetRollFeederHeight(tilingCounts.Item3);
                var overlaps = new List<ScanCanvas.Structures.Rect>();
                // There is one overlap strip between each pair of neighbouring tiles, so the index
                // starts at 1. With a count of 3, strips are made for indices 1 and 2, and a count
                // of 1 makes none.
                for (var y = 1; y < tilingCounts.Item2; y++)
                {
                    overlaps.Add(TileSetting.GetOverlapAreaX(y, tilingCounts.Item3.Width));
                }
                for (var y = 1; y < tilingCounts.Item1; y++)
                {
                    overlaps.Add(TileSetting.GetOverlapAreaY(y, tilingCounts.Item3.Height));
                }
                var greys = new List<ScanCanvas.Structures.Rect>();
                foreach (var p in new Count2D(tilingCounts.Item1, tilingCounts.Item2))
                {
                    // Because of the null-conditional, a cell with no matching result and a cell
                    // whose result has no FCM are both treated as failed.
                    if (tilingResult.FirstOrDefault(t => t.Check(p.X, p.Y))?.FcmRet == null)
                    {
                        greys.Add(TileSetting.GetGreyArea(p.X, p.Y, rollHeight, tilingCounts.Item1, tilingCounts.Item2));
                    }
                }

                // Guide lines are hidden so they do not show up in the preview image.
                foreach (var freeform in manager.GetAllObjects<ScanCanvas.IFreeForm>().Where(f => f.IsGuideLine))
                {
                    freeform.Visible = false;
                }

                manager.LayerManager.Selected = tilingLayer;
                createEffectFreeForm(manager, overlaps, fcmRect, 0x0FFF0000L, 0xFFFF0000L);
                createEffectFreeForm(manager, greys, fcmRect, 0xFFF2F2F2L, 0L);

                // The first layer is selected again before rendering. The temporary layer is only
                // removed after the thumbnail has been made.
                manager.LayerManager.Selected = manager.LayerManager.Layers[0];
                var ret = manager.ThumbnailCreator.CreateFCMXThumbnail(
                    new ScanCanvas.Fcmx.ThumbnailSetting
                    {
                        Area = ThumbnailSetting.ThumbnailArea.Custom,
                        ThumbnailRect = fcmRect,
                        MaxSize = size,
                        AlignMarkVisible = false,
                        BackColor = 0xFFFFFFFFL,
                        BorderColor = 0x00000000L,
                        HideImage = true,
                        MonoImage = true,
                        StrokeThickness = 0.5,
                        NeedCancelHistory = false,
                    });

                manager.LayerManager.Remove(tilingLayer);

                manager.MessageCenter.Enabled = true;
                manager.HistoryManager.Cancel();

                return ret;
            }
        }

        /// <summary>
        /// Merges all rects into one free form with the given fill and stroke colours, shifted by
        /// the origin of rect. An empty list adds nothing, which happens when every cell succeeded
        /// or when the grid is one cell wide in that direction. The geometry data is set again
        /// after the form is added to the canvas.
        /// </summary>
        void createEffectFreeForm(ScanCanvas.IManager manager, List<ScanCanvas.Structures.Rect> rects, ScanCanvas.Structures.Rect rect, long fill, long stroke)
        {
            if (rects.Count == 0)
                return;

            var rectFreeForm = ScanCanvas.Figure.FreeFormBuilder.Create(manager, true, new ScanCanvas.Figure.PathSegmentCollections(rects.Select(r => ScanCanvas.Figure.PathSegmentCollection.FromRect(r))));
            rectFreeForm.SetFillColor(fill);
            rectFreeForm.SetStrokeColor(stroke);
            rectFreeForm.MoveBy(rect.X, rect.Y);
            manager.SCObjectImpl.AddFreeFormToCanvas(rectFreeForm);
            rectFreeForm.Figure.SetGeometryData(rectFreeForm.GetPathData());
        }

        #region タイリング

        /// <summary>
        /// タイリングのFCMリストを作る
        /// </summary>
        /// <returns>item1: 正常に作れたFCMデータ、item2: 基データ(確認用に編集用キャンバスに残す)</returns>
        public Tuple<List<TilingFCMDisplayObject>, List<ScanCanvas.IFreeForm>> GetTiledFCMFiles(ScanCanvas.IManager manager)
        {
            // The work runs synchronously behind an indicator dialog, and the tuple built inside
            // is passed back as the result.
            return CDI.Resolve<IIndicatorDialogService>().ShowSynchronously(() => {
                using (new ScanCanvas.Canvas.CanvasSettingOnZoom(manager.CanvasManager))
                using (new HistoryProhibitManager(manager.HistoryManager))
                {
                    manager.ClearSelection();
                    manager.MessageCenter.Enabled = false;

                    var ret = new List<TilingFCMDisplayObject>();
                    var errorSrcFreeForms = new List<ScanCanvas.IFreeForm>();
                    var tilingCounts = TileSetting.GetTilingCount(manager);
                    var fileName = TileSetting.FileName;
                    // The canvas type and full size are saved here so the canvas can be put back
                    // once every tile has been processed.
                    var backupType = manager.CanvasManager.Type;
                    var backupSizeInfo = manager.CanvasManager.CanvasBack.CurrentSizeInfo.AllSizeSC;
                    var rollHeight = TileSetting.GetRollFeederHeight(tilingCounts.Item3);
                    // For the duration of the loop, the canvas becomes a square of roll height on
                    // each side, using the FCM canvas type.
                    manager.SetCanvasType(TileSetting.TypeForFCM, rollHeight, rollHeight);
                    // Source shapes are gathered once, before the loop, and the same list is used
                    // for every tile. Images, guide lines and hidden forms are left out.
                    var freeForms = manager.GetAllObjectsOnLayer<ScanCanvas.IFreeForm>().Where(f => !f.IsImage && !f.IsGuideLine && f.Visible).ToList();

                    foreach (var p in new Count2D(tilingCounts.Item1, tilingCounts.Item2))
                    {
                        var r = TileSetting.GetTilingArea(p.X, p.Y, rollHeight);
                        // The tile area is given relative to the tiling origin, so it is moved
                        // into canvas coordinates before it is widened.
                        r = r.Move(tilingCounts.Item3.TopLeft);
                        r = r.Inflate(1);
                        // 枠で抜けを作る場合はInflateしてもはみ出ないはずだけど、
                        // Inflate前のCountが多いと複数回出てきてduplicate_entriesのエラーになるため微調整しておく
                        using (var tilingCreator = new ScanCanvas.Tiling.TilingCreator(manager, freeForms, r, WeedingSpacing))
                        {
                            errorSrcFreeForms.AddRange(tilingCreator.ErrorFreeForms);
                            // フリーフォームがない場合は、生成し直さずサムネイルだけ作る
                            if (manager.LayerManager.Selected.Items.Items.Count == 0)
                            {
                                // An empty tile with no errors adds no entry at all, so
                                // GetTilingThumbnail later shades that cell grey.
                                if (tilingCreator.Errors.Any())
                                {
                                    ret.Add(new TilingFCMDisplayObject(fileName, p.X, p.Y, tilingCreator.Errors, null, null));
                                }
                                continue;
                            }
                            // The FCM data is saved from the canvas as it stands now, before the
                            // mat thumbnail is made from the same content.
                            var tileFcm = FcmManager.Instance.SaveFcmData(manager);
                            var image = manager.ThumbnailCreator.CreateFCMXThumbnail(
                                new ScanCanvas.Fcmx.ThumbnailSetting
                                {
                                    Area = ThumbnailSetting.ThumbnailArea.Mat,
                                    MaxWidth = 182,
                                    MaxHeight = 212,
                                    BackColor = 0xFFFFFFFFL,
                                    BorderColor = 0xFFB4B4B4L,
                                    MatVisible = true,
                                    HideImage = true,
                                    MonoImage = true,
                                    StrokeThickness = 0.5,
                                    NeedCancelHistory = false,
                                });
                            ret.Add(new TilingFCMDisplayObject(fileName, p.X, p.Y, tilingCreator.Errors, image, tileFcm));
                        }
                    }

                    manager.MessageCenter.Enabled = true;
                    manager.HistoryManager.Cancel();
                    manager.SetCanvasType(backupType, backupSizeInfo.W, backupSizeInfo.H);
                    return Tuple.Create(ret, errorSrcFreeForms);
                }
            });
        }

        /// <summary>
        /// Returns true only when setting.bin and every successful FCM have been written. It stops
        /// with false, or with the answer from the error dialog, at the first check that fails.
        /// </summary>
        public bool ExportTilingFiles(ScanCanvas.IManager manager, Tuple<List<TilingFCMDisplayObject>, List<ScanCanvas.IFreeForm>> result)
        {
            var messageService = CDI.Resolve<IMessageDialogService>();
            var fileService = CDI.Resolve<IFileService>();

            // A null list of source shapes is treated as having no tiling result, and error E10103
            // is shown.
            if (result.Item2 == null)
            {
                messageService.ShowError(ErrorCode.E10103, GoogleAnalyticsConsts.GACategory_PC_Tiling);
                return false;
            }

            var warning = result.Item1.GetWarning();
            if (!string.IsNullOrEmpty(warning))
            {
                // Warnings only block export when no tile produced output. In that case the answer
                // from the error dialog is returned as the result.
                if (result.Item1.HasResult())
                {
                    messageService.ShowTilingWarning(warning);
                }
                else
                {
                    return messageService.ShowTilingError(warning);
                }
            }

            var error = result.Item1.GetError();
            if (!string.IsNullOrEmpty(error))
            {
                return messageService.ShowTilingError(error);
            }

            var fileDialogService = CDI.Resolve<IFileDialogService>();
            var diretory = fileDialogService.ShowFolderBrowserDialog(null, Resources.MESSAGE_TITLE_EXPORT_FCM_FILE_SELECT);
            if (string.IsNullOrEmpty(diretory))
            {
                return false;
            }

            // setting.bin holds a thumbnail of the source shapes and a flag that is set only for
            // roll feeder size.
            var image = manager.ThumbnailCreator.CreateTilingThumbnail(result.Item2);
            var binFile = ScanCanvas.Tiling.BinFile.Create(image, TilingSize == CanvasAreaType.RollFeeder);
            // Each path is recorded before it is written, so a failed write is still removed. The
            // list is cleared only on full success. Otherwise the finally block deletes everything
            // recorded, on an early return and on an exception alike.
            var created = new List<string>();
            try
            {
                var settingPath = Path.Combine(diretory, "setting.bin");
                created.Add(settingPath);
                var ret = fileService.WriteAllByte(settingPath, binFile);
                if (!ret)
                {
                    messageService.ShowError(ret.ErrorCode ?? ErrorCode.E10005, GoogleAnalyticsConsts.GACategory_PC_Tiling);
                    return false;
                }

                // Only entries whose FCM succeeded are written, each under its own FileName in the
                // chosen folder.
                foreach (var fcmRet in result.Item1.Where(res => res.FcmRet?.Success ?? false))
                {
                    var path = Path.Combine(diretory, fcmRet.FileName);
                    created.Add(path);
                    ret = fileService.WriteAllByte(path, fcmRet.FcmRet.Data);
                    if (!ret)
                    {
                        messageService.ShowError(ret.ErrorCode ?? ErrorCode.E10005, GoogleAnalyticsConsts.GACategory_PC_Tiling);
                        return false;
                    }
                }

                created.Clear();
                return true;
            }
            finally
            {
                foreach (var path in created)
                {
                    fileService.DeleteFile(path);
                }
            }
        }

        #endregion

        #endregion
    }
}
