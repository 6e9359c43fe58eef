/*
 * Drives the offset-line dialog: it loads the last saved direction, corner type, original-line
 * handling, outer-edge flag and spacing from OffsetSettingManager, lets the user change them, and
 * keeps a preview image key in step with each choice. On OK it first writes the choices back to
 * OffsetSettingManager and records analytics, and only then builds the offset line from those
 * saved settings through FreeFormOffsetLineImplementer, showing a mapped error dialog when that
 * fails. Unit changes arrive as messages and re-raise the unit-dependent spacing limits so the
 * spin control re-reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using ScanCanvas.Figure;
using RenveLor.Resources.Strings;
using RenveLor.Core.Models;
using static ScanCanvas.Geometry.UnitConverter;
using ScanCanvas.Misc;
using ScanCanvas.UIOperationImplementer;

namespace RenveLor.Core.ViewModels
{
    public class OffsetDialogViewModel : BaseDialogViewModel
    {
        /// <summary>
        /// Supplies the CanvasManager that the offset line is built on.
        /// </summary>
        private CanvasViewModel canvasViewModel;
        private IMessageDialogService messageDialogService;
        private IBaseDialogService dialogService;
        /// <summary>
        /// Held by this view model so its receiver is referenced for as long as the dialog model
        /// is.
        /// </summary>
        private MvxMessageReceiver<UnitSettingUpdatedMessage> messageReceiver;
        private IGoogleAnalyticsService gaService;
        private List<BaseDialogButton> commonButtonList;
        private bool onlyOuterEdge;
        /// <summary>
        /// Nullable: a null spacing is stored as is, and createOffsetLine substitutes 500 when the
        /// converted value comes out null.
        /// </summary>
        private double? spacing;
        private PropertyDisplayObject<ScanCanvas.Figure.OffsetDirection> selectedOffsetDirection;
        private PropertyDisplayObject<ScanCanvas.Figure.OffsetCornerType> selectedCornerType;
        private PropertyDisplayObject<ScanCanvas.Figure.OffsetSelectedOriginalLine> selectedOriginalLine;

        public OffsetDialogViewModel(CanvasViewModel canvasViewModel, IBaseDialogService service)
        {
            this.canvasViewModel = canvasViewModel;
            this.dialogService = service;
            this.messageDialogService = CDI.Resolve<IMessageDialogService>();
            this.gaService = CDI.Resolve<IGoogleAnalyticsService>();

            OffsetDirectionCollection = new OffsetDirectionDisplayObjectCreator().CreatePropertyObservableCollection();
            CornerTypeCollection = new OffsetCornerTypeDisplayObjectCreator().CreatePropertyObservableCollection();
            OriginalLineCollection = new OffsetOriginalLineDisplayObjectCreator().CreatePropertyObservableCollection();
            // Each selection is resolved from its collection by the saved setting, so the dialog
            // reopens with the previous choices; these go through the setters, which also raise
            // PreviewImagePath.
            SelectedOffsetDirection = OffsetDirectionCollection.GetDisplayObject(OffsetSettingManager.Instance.Direction);
            SelectedCornerType = CornerTypeCollection.GetDisplayObject(OffsetSettingManager.Instance.CornerType);
            SelectedOriginalLine = OriginalLineCollection.GetDisplayObject(OffsetSettingManager.Instance.LineHandling);
            OnlyOuterEdge = OffsetSettingManager.Instance.OnlyOuterEdge;
            Spacing = OffsetSettingManager.Instance.Spacing;

            messageReceiver = new MvxMessageReceiver<UnitSettingUpdatedMessage>((UnitSettingUpdatedMessage message) =>
            {
                // The sender is cast to EditAreaViewModel, so this message is expected only from
                // that view model; any other sender type throws InvalidCastException.
                RaisePropertyChangedByUnit(((EditAreaViewModel)message.Sender).SelectedUnit.ModelValue);
            });

            createFooterButtons();
        }

        private void createFooterButtons()
        {
            commonButtonList = new List<BaseDialogButton>(){
                new BaseDialogButton(Resources.Strings.Resources.BUTTON_TITLE_OK, ()=>{
                    // Order matters: keepSetting saves the choices before createOffsetLine, which
                    // reads only from OffsetSettingManager; swapping them would build the line
                    // from the previous settings. The dialog is dismissed even when creation fails
                    // and an error dialog is shown.
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                         GoogleAnalyticsConsts.GAAction_OK, "", 1);
                    
                    
                    keepSetting();
                    createOffsetLine();
                    dialogService.Dismiss();
                }, style:BaseDialogButton.BaseDialogButtonStyleKind.Positive),
                new BaseDialogButton(Resources.Strings.Resources.BUTTON_TITLE_CANCEL, ()=>{
                    // Cancel discards the edits: nothing is written to OffsetSettingManager, so
                    // the next dialog opens with the last confirmed values.
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                         GoogleAnalyticsConsts.GAAction_Cancel, "", 1);
                    
                    dialogService.Dismiss();
                }),
            };
        }

        private void keepSetting()
        {
            // Copies the dialog's choices into the shared OffsetSettingManager, which
            // createOffsetLine then reads.
            OffsetSettingManager.Instance.Spacing = this.spacing;
            OffsetSettingManager.Instance.OnlyOuterEdge = this.onlyOuterEdge;
            OffsetSettingManager.Instance.Direction = this.selectedOffsetDirection.ModelValue;
            OffsetSettingManager.Instance.CornerType = this.selectedCornerType.ModelValue;
            OffsetSettingManager.Instance.LineHandling = SelectedOriginalLine.ModelValue;
            // The spacing label is the number followed by the unit string, e.g. 2.5 with a unit
            // shown as mm gives "2.5mm"; a null spacing gives just the unit string.
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                 GoogleAnalyticsConsts.GAAction_Spacing, spacing.ToString() + UnitManager.Instance.DisplayString, 1);
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                 GoogleAnalyticsConsts.GAAction_Direction, SelectedOffsetDirection.ModelValue.ToString(), 1);
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                 GoogleAnalyticsConsts.GAAction_ConerType, SelectedCornerType.ModelValue.ToString(), 1);
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                 GoogleAnalyticsConsts.GAAction_OriginalLine, 
                                 SelectedOriginalLine.ModelValue.GetOriginalLineKind(), 1);
            
            // The outer-edge flag is reported as on only when it is set and the direction allows
            // it, matching what createOffsetLine passes.
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_OffsetLine, 
                                 GoogleAnalyticsConsts.GAAction_OnlyOuterEdge, 
                                 (onlyOuterEdge && CheckBoxOffsetIsEnable).GetOnOffLabel(), 1);
        }

        private void createOffsetLine()
        {
            // New offset lines get the default shape fill and line colours and a stroke thickness
            // of 35, each with its Use flag set so they are applied.
            var param = new FreeFormOffsetLineParams() {
                UseFillColor = true,
                UseStrokeColor = true,
                UseStrokeThickness = true,
                FillColor = ColorTranslator.FromHtml(Resources.Controls.Colors.DefaultShapeFillColor).ToArgb(),
                StrokeColor = ColorTranslator.FromHtml(Resources.Controls.Colors.DefaultShapeLineColor).ToArgb(),
                StrokeThickness = 35,
            };

            // Spacing is converted from the display unit into the canvas unit; if the conversion
            // yields null, 500 is used.
            double offsetSpacing = UnitManager.Instance
                                              .ConvertUnitToSC(OffsetSettingManager.Instance.Spacing) ?? 500;
            
            // Inward offsets always pass false for the outer-edge flag, since
            // CheckBoxOffsetIsEnable is false for Inward, whatever was saved.
            var result = FreeFormOffsetLineImplementer.CreateOffsetLine(
                                             canvasViewModel.CanvasManager,
                                             offsetSpacing,
                                             OffsetSettingManager.Instance.Direction, 
                                             OffsetSettingManager.Instance.OnlyOuterEdge && CheckBoxOffsetIsEnable,
                                             OffsetSettingManager.Instance.LineHandling,
                                             OffsetSettingManager.Instance.CornerType,
                                             param);

            if (!result.Success) {
                
                var category = GoogleAnalyticsConsts.GACategory_PC_OffsetLine;
                
                // Errors outside the three mapped cases are shown as ErrorCode.Unknown.
                ErrorCode errorCode = ErrorCode.Unknown;
                
                switch (result.Error) {
                    case FreeFormOffsetLineError.ErrS22:
                        errorCode = ErrorCode.E91001;
                        break;
                    case FreeFormOffsetLineError.ErrS06:
                        errorCode = ErrorCode.E91002;
                        break;
                    case FreeFormOffsetLineError.ErrS13:
                        errorCode = ErrorCode.E91003;
                        break;
                }

                messageDialogService.ShowError(errorCode, category);
            }
        }

        #region View Send Property

        public override List<RenveLor.Core.DisplayObjects.BaseDialogButton> CommonButtonList {
            get { return commonButtonList; }
        }

        public bool OnlyOuterEdge
        {
            get { return this.onlyOuterEdge;}
            set
            {
                // Setting the same value raises nothing; a change also refreshes the preview,
                // whose key may gain or lose the outer suffix.
                if (this.onlyOuterEdge != value)
                {
                    this.onlyOuterEdge = value;
                    RaisePropertyChanged(() => OnlyOuterEdge);
                    RaisePropertyChanged(() => PreviewImagePath);
                }
            }
        }

        public double? Spacing
        {
            get { return this.spacing; }
            set
            {
                // Compares through the getter, so reassigning an equal value, including null to
                // null, raises no notification.
                if (this.Spacing != value)
                {
                    this.spacing = value;
                    RaisePropertyChanged(() => Spacing);
                }
            }
        }

		/// <summary>
		/// Step, Decimal, Unit and the limits read the current UnitManager values each time, so the
		/// view only re-reads them when RaisePropertyChangedByUnit announces them.
		/// </summary>
		public double Step
		{
			get { return UnitManager.Instance.OffsetSpacingSetp; }
		}

		public double Decimal
		{
			get { return UnitManager.Instance.Decimal; }
		}

		public string Unit
		{
			get { return UnitManager.Instance.DisplayString; }
		}

		public double MinValue
        {
            get { return UnitManager.Instance.OffsetSpacingMinValue; }
        }

        public double MaxValue
        {
            get { return UnitManager.Instance.OffsetSpacingMaxValue; }
        }

        /// <summary>
        /// Called for each UnitSettingUpdatedMessage; whichever unit is chosen, the same five
        /// properties are re-raised so the spin control picks up the new step, precision, label and
        /// range.
        /// </summary>
        private void RaisePropertyChangedByUnit(ScanCanvas.Geometry.UnitConverter.Unit toUnit)
        {
            if (toUnit == ScanCanvas.Geometry.UnitConverter.Unit.MillionMeter)
            {
                RaisePropertyChanged(() => Step);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => MinValue);
                RaisePropertyChanged(() => MaxValue);
            }
            else
            { 
                RaisePropertyChanged(() => Step);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => MaxValue);
                RaisePropertyChanged(() => MinValue);
            }
        }

        public ObservableCollection<PropertyDisplayObject<ScanCanvas.Figure.OffsetDirection>> OffsetDirectionCollection { get; set; }
        public PropertyDisplayObject<ScanCanvas.Figure.OffsetDirection> SelectedOffsetDirection
        {
            get { return selectedOffsetDirection; }
            set
            {
                // A direction change also re-raises CheckBoxOffsetIsEnable, because switching to
                // Inward disables the outer-edge option and drops it from the preview key.
                if (this.SelectedOffsetDirection != value)
                {
                    selectedOffsetDirection = value;
                    RaisePropertyChanged(() => CheckBoxOffsetIsEnable );
                    RaisePropertyChanged(() => SelectedOffsetDirection);
                    RaisePropertyChanged(() => PreviewImagePath);
                }
            }
        }

        public ObservableCollection<PropertyDisplayObject<ScanCanvas.Figure.OffsetCornerType>> CornerTypeCollection { get; set; }
        public PropertyDisplayObject<ScanCanvas.Figure.OffsetCornerType> SelectedCornerType
        {
            get { return selectedCornerType; }
            set
            {
                if (this.SelectedCornerType != value)
                {
                    selectedCornerType = value;
                    RaisePropertyChanged(() => SelectedCornerType);
                    RaisePropertyChanged(() => PreviewImagePath);
                }
            }
        }

        public ObservableCollection<PropertyDisplayObject<ScanCanvas.Figure.OffsetSelectedOriginalLine>> OriginalLineCollection { get; set; }
        public PropertyDisplayObject<ScanCanvas.Figure.OffsetSelectedOriginalLine> SelectedOriginalLine
        {
            get { return selectedOriginalLine; }
            set
            {
                if (this.SelectedOriginalLine != value)
                {
                    selectedOriginalLine = value;
                    RaisePropertyChanged(() => SelectedOriginalLine);
                    RaisePropertyChanged(() => PreviewImagePath);
                }
            }
        }

        /// <summary>
        /// Resolved on each read from the key built by GetPreviewImageKey through
        /// IImagePathService.
        /// </summary>
        public string PreviewImagePath
        {
            get
            {   
                return CDI.Resolve<IImagePathService>().GetImagePath(this.GetPreviewImageKey());
            }
        }

        /// <summary>
        /// Joins the parts with underscores, skipping the null entry for an unset or disabled
        /// outer-edge option. Example: Outward, Bevel, Del with OnlyOuterEdge set gives
        /// "Offset/offset_out_bevel_delete_outer"; Inward, Round, Draw with OnlyOuterEdge set gives
        /// "Offset/offset_in_round_draw", because Inward disables the outer part.
        /// </summary>
        private string GetPreviewImageKey()
        {
            // Any direction other than Outward maps to in, and any corner type other than Bevel
            // maps to round.
            string[] commonPartialTextPath = { "Offset/offset", 
                                               this.SelectedOffsetDirection.ModelValue== OffsetDirection.Outward ?  "out":"in",
                                               this.SelectedCornerType.ModelValue== OffsetCornerType.Bevel ?  "bevel":"round",
                                               this.getOptionPath(this.SelectedOriginalLine.ModelValue),
                                               (this.OnlyOuterEdge && CheckBoxOffsetIsEnable ? "outer" : null) };
            
            string previewImagePath = commonPartialTextPath[0];

            foreach (String path in commonPartialTextPath.Skip(1)) {
                if (path != null) {
                    previewImagePath += "_" + path;
                }
            }

            return previewImagePath;
        }

        /// <summary>
        /// Del maps to delete and Draw to draw; every other value falls through to leave.
        /// </summary>
        private string getOptionPath(OffsetSelectedOriginalLine option) {
            switch (option) {
                case OffsetSelectedOriginalLine.Del:
                    return "delete";
                case OffsetSelectedOriginalLine.Draw:
                    return "draw";
            }

            return "leave";
        }

        /// <summary>
        /// False only for Inward; every other direction enables the outer-edge option. Reads
        /// selectedOffsetDirection directly, so it throws if read before a direction is selected.
        /// </summary>
        public bool CheckBoxOffsetIsEnable { 
            get {
                
                if (selectedOffsetDirection.ModelValue == ScanCanvas.Figure.OffsetDirection.Inward) {
                    return false;
                }
                
                return true;
            } 
        }

        #endregion
    }
}
