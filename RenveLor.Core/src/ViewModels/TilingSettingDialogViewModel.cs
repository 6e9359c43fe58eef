/*
 * Sets up a dialog that splits the canvas into tiles of a chosen paper size and exports them as
 * files. The file name, tile size, weeding box, overlap and weeding spacing are held in a
 * TilingSettingManager. Every change except the file name calls reprocess, which checks the
 * settings against the canvas Manager, rebuilds the tiled result and thumbnail, and raises change
 * notifications. The result tuple is shared by the tiled list property, the export button and
 * reprocess itself. Export hands the current result to ExportTilingFiles and closes only on
 * success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TORMENEX.Core.DisplayObject;
using ScanCanvas;
using ScanCanvas.Geometry;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;

#nullable enable

namespace RenveLor.Core.ViewModels
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class TilingSettingDialogViewModel : BaseDialogViewModel, IDisposable
    {
        CanvasViewModel canvasViewModel;
        readonly IGoogleAnalyticsService gaService;
        IBaseDialogService dialogService;
        IMessageDialogService messageService;
        TilingSettingManager tilingSettingManager;

        //使用不可な文字列
        public static readonly char[] IllegalFileNameCharacters = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// Item1 holds the tile display objects; reprocess sets Item2 to null when the settings
        /// fail the check.
        /// </summary>
        Tuple<List<TilingFCMDisplayObject>, List<IFreeForm>?> result;

        string tilingThumbnail;

        public TilingSettingDialogViewModel(IBaseDialogService service, CanvasViewModel canvasViewModel)
        {
            this.dialogService = service;
            this.canvasViewModel = canvasViewModel;

            gaService = CDI.Resolve<IGoogleAnalyticsService>();
            messageService = CDI.Resolve<IMessageDialogService>();
            tilingSettingManager = new TilingSettingManager();

            var fileName = FileStateManager.Instance.CurrentFileNameWithoutExtension.Truncate(20);
            // Each illegal character becomes an underscore, e.g. "a:b" gives "a_b" and "a::b"
            // gives "a__b".
            var safeFileName = string.Join("_", fileName.Split(IllegalFileNameCharacters));
            tilingSettingManager.FileName = safeFileName;

            var tilingTypeList = new List<CanvasAreaType>
            {
                CanvasAreaType.Inch12,
                CanvasAreaType.Inch24,
                CanvasAreaType.A4,
                CanvasAreaType.Letter,
                CanvasAreaType.A3,
                CanvasAreaType.Ledger,
            };

            // The roll feeder size is offered only when it is both activated and supported.
            if (CanvasAccessUtil.ActivatedRollFeeder && CDI.Resolve<ISupportFunctionService>().IsRollFeederSupported())
            {
                tilingTypeList.Add(CanvasAreaType.RollFeeder);
            }

            var sizeCreator = new CanvasAreaTypeDisplayObjectCreator();
            TilingSizeCollection = sizeCreator.CreatePropertyObservableCollection(tilingTypeList);

            reprocess();

            createFooterButtons();
        }

        // バインディング用プロパティ
        public Manager? Manager => canvasViewModel.CanvasManager;

        public string FileName
        {
            get => tilingSettingManager.FileName;
            set
            {
                // On a rejected name the stored name is left unchanged and FileName is raised so
                // the bound view reads the old value back.
                if (String.IsNullOrWhiteSpace(value))
                {
                    messageService.ShowError(ErrorCode.E10104, GoogleAnalyticsConsts.GACategory_PC_Tiling);
                    RaisePropertyChanged(() => FileName);
                    return;
                }

                if (value.IndexOfAny(IllegalFileNameCharacters) >= 0)
                {
                    messageService.ShowError(ErrorCode.E10105, GoogleAnalyticsConsts.GACategory_PC_Tiling);
                    RaisePropertyChanged(() => FileName);
                    return;
                }

                tilingSettingManager.FileName = value;

                // ToList copies references, so the loop renames the objects held in result.Item1
                // without calling reprocess.
                foreach (var figure in TiledFCMCollection)
                {
                    figure.Name = value;
                }
            }
        }

        public ObservableCollection<PropertyDisplayObject<CanvasAreaType>> TilingSizeCollection { get; private set; }

        public PropertyDisplayObject<CanvasAreaType> SelectedTilingSize
        {
            get => TilingSizeCollection.GetDisplayObject(tilingSettingManager.TilingSize);
            set
            {
                tilingSettingManager.TilingSize = value.ModelValue;
                reprocess();
                RaisePropertyChanged(() => SelectedTilingSize);
            }
        }

        public bool AddWeedingBox
        {
            get => tilingSettingManager.AddWeedingBox;
            set
            {
                tilingSettingManager.AddWeedingBox = value;
                reprocess();
                RaisePropertyChanged(() => AddWeedingBox);
                // WeedingSpacing is raised alongside so its binding re-reads the manager after the
                // toggle.
                RaisePropertyChanged(() => WeedingSpacing);
            }
        }

        public double? Overlap
        {
            get => UnitManager.Instance.ConvertUnitFromSC(tilingSettingManager.Overlap);
            set
            {
                // Compares in display units; a null or unchanged value returns early, which avoids
                // a needless reprocess.
                if (value == null || value == Overlap)
                {
                    return;
                }
                // Stored in SC units; the cast and null-forgiving operator assume that a non-null
                // input converts to a non-null value.
                tilingSettingManager.Overlap = (double)UnitManager.Instance.ConvertUnitToSC(value)!;
                reprocess();
                RaisePropertyChanged(() => Overlap);
            }
        }

        public double? WeedingSpacing
        {
            get => UnitManager.Instance.ConvertUnitFromSC(tilingSettingManager.WeedingSpacing);
            set
            {
                if (value == null || value == WeedingSpacing)
                {
                    return;
                }
                tilingSettingManager.WeedingSpacing = UnitManager.Instance.ConvertUnitToSC(value);
                reprocess();
                RaisePropertyChanged(() => WeedingSpacing);
            }
        }

        //バインディング用プロパティ
        public IList<TilingFCMDisplayObject> TiledFCMCollection => result.Item1.Where(t => t.FcmRet != null).ToList();

        public string TilingThumbnail => tilingThumbnail;

        private void reprocess()
        {
            // The error is shown only when the previous result was valid (Item2 not null), so
            // repeated invalid edits don't show it again.
            if (!tilingSettingManager.CheckSetting(Manager))
            {
                if (result.Item2 != null)
                {
                    messageService.ShowError(ErrorCode.E10103, GoogleAnalyticsConsts.GACategory_PC_Tiling);
                }
                // An empty tile list with a null second item marks the failed state and leaves the
                // export with nothing to write.
                result = new Tuple<List<TilingFCMDisplayObject>, List<IFreeForm>?>(new List<TilingFCMDisplayObject>(), null);
            }
            else
            {
                result = tilingSettingManager.GetTiledFCMFiles(Manager);
            }
            // The thumbnail is rebuilt in both branches, from whatever tile list result now holds.
            tilingThumbnail = tilingSettingManager.GetTilingThumbnail(Manager, result.Item1, 238);
            RaisePropertyChanged(() => TiledFCMCollection);
            RaisePropertyChanged(() => TilingThumbnail);
        }

        public string Unit => UnitManager.Instance.DisplayString;

        public double OverlapMinValue => UnitManager.Instance.TilingOverlapMinValue;
        public double OverlapMaxValue => UnitManager.Instance.TilingOverlapMaxValue;
        public double WeedingSpacingMinValue => UnitManager.Instance.TilingWeedingSpacingMinValue;
        public double WeedingSpacingMaxValue => UnitManager.Instance.TilingWeedingSpacingMaxValue;
        public double OverlapStep => UnitManager.Instance.Step;
        public double WeedingSpacingStep => UnitManager.Instance.Step;
        public double Decimal => UnitManager.Instance.Decimal;


        List<BaseDialogButton>? commonButtonList;

        private void createFooterButtons()
        {
            commonButtonList = new List<BaseDialogButton>
            {
                new BaseDialogButton(
                    Resources.BUTTON_TITLE_EXPORT,
                    () =>
                    {
                        // Raising both values first makes the bound fields read the stored values
                        // back before export.
                        RaisePropertyChanged(() => Overlap);
                        RaisePropertyChanged(() => WeedingSpacing);
                        trackGAEvent();
                        // When ExportTilingFiles returns false the dialog stays open and the
                        // settings are kept.
                        if (tilingSettingManager.ExportTilingFiles(Manager, result))
                        {
                            this.dialogService.Dismiss();
                        }
                    },
                    BaseDialogButton.BaseDialogButtonStyleKind.Positive
                ),
                new BaseDialogButton(
                    Resources.BUTTON_TITLE_CANCEL,
                    () =>
                    {
                        this.dialogService.Dismiss();
                    }
                ),
            };
        }

        private void trackGAEvent()
        {
            string label;
            // Maps the tile size to its analytics label; any value not listed falls back to the
            // 12x12 label.
            switch (SelectedTilingSize.ModelValue)
            {
                case CanvasAreaType.Inch12:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_12_12;
                    break;
                case CanvasAreaType.Inch24:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_12_24;
                    break;
                case CanvasAreaType.A4:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_A4;
                    break;
                case CanvasAreaType.Letter:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_Letter;
                    break;
                case CanvasAreaType.A3:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_A3;
                    break;
                case CanvasAreaType.Ledger:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_Ledger;
                    break;
                case CanvasAreaType.RollFeeder:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_RollFeeder;
                    break;
                default:
                    label = GoogleAnalyticsConsts.GALabel_Tiling_Size_12_12;
                    break;
            }
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Tiling, GoogleAnalyticsConsts.GAAction_TilingSize, label);
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Tiling, GoogleAnalyticsConsts.GAAction_Add_Weeding_Box, AddWeedingBox.GetOnOffLabel());
            // Overlap is always reported in millimetres through SCToMM, whatever unit is shown.
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Tiling, GoogleAnalyticsConsts.GAAction_Overlap, UnitConverter.SCToMM(tilingSettingManager.Overlap).ToString());
        }

        public override List<BaseDialogButton>? CommonButtonList => commonButtonList;

        public void Dispose()
        {
            // Releases nothing; it only raises change notifications for every property.
            this.RaiseAllPropertiesChanged();
        }
    }
}
