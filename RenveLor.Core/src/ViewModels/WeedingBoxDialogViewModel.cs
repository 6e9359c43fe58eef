/*
 * Dialog view model that lets the user pick a weeding box type, its lengths and spacings, then
 * creates the box on the canvas. The constructor seeds the fields from WeedingBoxSettingManager
 * and the canvas's maximum free-form size. It also subscribes to unit-setting changes so the
 * unit-dependent limits refresh, and it builds the OK and Cancel buttons. OK logs analytics, calls
 * keepSetting, then createWeedingBox. That method converts the displayed values to canvas units,
 * asks for confirmation when a fixed-size box does not fit, creates the box and closes the dialog.
 * The length setters keep both sides proportional while the aspect ratio is locked.
 */
using TORMENEX.Core.DisplayObject;
using TORMENEX.Core.Utils;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using Newtonsoft.Json;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.UIOperationImplementer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RenveLor.Core.ViewModels
{
    using Resources = RenveLor.Resources.Strings.Resources;

    public class WeedingBoxDialogViewModel : BaseDialogViewModel
    {
        private CanvasViewModel canvasViewModel;

        private IMessageDialogService messageDialogService;
        private IBaseDialogService dialogService;
        /// <summary>
        /// Its callback casts the message sender directly to EditAreaViewModel, so a message from
        /// any other sender throws inside the callback.
        /// </summary>
        private MvxMessageReceiver<UnitSettingUpdatedMessage> messageReceiver;
        private IGoogleAnalyticsService gaService;


        private List<BaseDialogButton> commonButtonList;

        private bool keepAspectRatio;
        private bool groupAsSingleObject;
        /// <summary>
        /// Lengths and spacings are held in the current display unit; null means no value, and
        /// createWeedingBox substitutes a canvas-unit default for null.
        /// </summary>
        private double? horizontalLength;
        private double? verticalLength;
        private double? offsetSpacing;
        private double? objectSpacing;

        private PropertyDisplayObject<WeedBoxType> selectedWeedingBoxType;

        public WeedingBoxDialogViewModel(CanvasViewModel canvasViewModel, IBaseDialogService service)
        {
            this.canvasViewModel = canvasViewModel;
            this.dialogService = service;
            this.messageDialogService = CDI.Resolve<IMessageDialogService>();
            this.gaService = CDI.Resolve<IGoogleAnalyticsService>();

            // Must run before the buttons are used, because the OK handler dereferences
            // selectedWeedingBoxType, which is set here.
            this.initialValueSetting();

            messageReceiver = new MvxMessageReceiver<UnitSettingUpdatedMessage>(
                (message) =>
                {
                    RaisePropertyChangedByUnit(((EditAreaViewModel)message.Sender).SelectedUnit.ModelValue);
                });

            this.createFooterButtons();
        }

        private void initialValueSetting()
        {
            // The collection is built first because the initial selection is looked up in it.
            WeedingBoxTypeCollection = new DisplayObjects.WeedingBoxTypeDisplayObjectCreator().CreatePropertyObservableCollection();
            SelectedWeedingBoxType = WeedingBoxTypeCollection.GetDisplayObject(WeedingBoxSettingManager.Instance.WeedType);
            // The initial lengths come from the canvas's current maximum external size, converted
            // from canvas units to the display unit.
            var freeFormMaxSize = FreeFormWeedBoxImplementer.GetMaxExternalSize(canvasViewModel.CanvasManager);
            // keepAspectRatio is still false here, as it is only loaded below, so these two
            // assignments are stored without proportional scaling.
            HorizontalLength = UnitManager.Instance.ConvertUnitFromSC(freeFormMaxSize.W);
            VerticalLength = UnitManager.Instance.ConvertUnitFromSC(freeFormMaxSize.H);
            OffsetSpacing = WeedingBoxSettingManager.Instance.ExternalOffsetSpacing;
            ObjectSpacing = WeedingBoxSettingManager.Instance.RecursiveObjectSpacing;
            KeepAspectRatio = WeedingBoxSettingManager.Instance.KeepAspectRatio;
            GroupAsSingleObject = WeedingBoxSettingManager.Instance.GroupAsSingleObject;
        }

        public override List<BaseDialogButton> CommonButtonList => commonButtonList;

        private void createFooterButtons()
        {
            this.commonButtonList = new List<BaseDialogButton>
            {
                new BaseDialogButton(Resources.BUTTON_TITLE_OK,
                    () =>
                    {
                        var label = GoogleAnalyticsExtension.GetWeedingBoxLabel(selectedWeedingBoxType.ModelValue);
                        this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_WeedingBox, GoogleAnalyticsConsts.GAAction_Style_of_the_Weeding_Box, label);

                        // The grouping option is tracked only for RECURSIVE, the one type whose
                        // preview image depends on it.
                        if (selectedWeedingBoxType.ModelValue == WeedBoxType.RECURSIVE)
                        {
                            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_WeedingBox, GoogleAnalyticsConsts.GAAction_No_Weeding_Lines_in_GroupedObjects, GoogleAnalyticsExtension.GetOnOffLabel(GroupAsSingleObject));
                        }

                        this.keepSetting();
                        this.createWeedingBox();
                    },
                    BaseDialogButton.BaseDialogButtonStyleKind.Positive),
                new BaseDialogButton(Resources.BUTTON_TITLE_CANCEL,
                    () =>
                    {
                        this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_WeedingBox, GoogleAnalyticsConsts.GAAction_Cancel);
                        this.dialogService.Dismiss();
                    },
                    BaseDialogButton.BaseDialogButtonStyleKind.Normal)
            };
        }

        /// <summary>
        /// Builds the settings in canvas units and creates the box. It returns early, leaving the
        /// dialog open, when the user declines the size warning.
        /// </summary>
        private void createWeedingBox()
        {
            FreeFormWeedBoxParams createParam = new FreeFormWeedBoxParams()
            {
                FillColor = ColorTranslator.FromHtml(RenveLor.Resources.Controls.Colors.DefaultShapeFillColor).ToArgb(),
                StrokeColor = ColorTranslator.FromHtml(RenveLor.Resources.Controls.Colors.DefaultShapeLineColor).ToArgb(),
                StrokeThickness = 35,
                Name = Resources.LAYER_TREE_DEFAULT_LABEL_WEEDBOX,
            };

            // A null display value converts to null, so the fallback applies: 5080 for each length
            // and 300 for each spacing, in canvas units.
            var horizontalLengthSc = UnitManager.Instance.ConvertUnitToSC(this.horizontalLength) ?? 5080;
            var verticalLengthSc = UnitManager.Instance.ConvertUnitToSC(this.verticalLength) ?? 5080;
            var offsetSpacingSc = UnitManager.Instance.ConvertUnitToSC(this.offsetSpacing) ?? 300;
            var objectSpacingSc = UnitManager.Instance.ConvertUnitToSC(this.objectSpacing) ?? 300;
            // Tolerance passed to the size check, so sizes that exceed the limit by less than it
            // still count as fitting.
            var epsilon = UnitManager.Instance.ConvertUnitToSC(UnitManager.Instance.Epsilon);

            var weedingBoxSetting = new WeedBoxSetting()
            {
                Type = this.selectedWeedingBoxType.ModelValue,
                HorizontalLength = horizontalLengthSc,
                VerticalLength = verticalLengthSc,
                OffsetSpacing = offsetSpacingSc,
                ObjectSpacing = objectSpacingSc,
                GroupAsSingleObject = this.groupAsSingleObject
            };

            bool canDraw = true;
            // Only the fixed-size type is checked against the canvas; the other types draw without
            // asking.
            if (this.selectedWeedingBoxType.ModelValue == WeedBoxType.FIXED_SIZE &&
                !FreeFormWeedBoxImplementer.WithinSize(canvasViewModel.CanvasManager, horizontalLengthSc, verticalLengthSc, epsilon))
            {
                // canDraw takes the user's answer, so a negative answer cancels creation.
                canDraw = messageDialogService.ShowQuestion(Resources.MESSAGE_TITLE_WARN, Resources.MESSAGE_BODY_N93001, MessageDialogType.Question);
            }
            if (!canDraw)
            {
                return;
            }

            bool creationResult = FreeFormWeedBoxImplementer.CreateWeedBox(canvasViewModel.CanvasManager, weedingBoxSetting, createParam);
            // Creation failure shows error E93003, and the dialog is still dismissed below, so
            // both outcomes close it.
            if (!creationResult)
            {
                messageDialogService.ShowError(ErrorCode.E93003);
            }
            dialogService.Dismiss();
        }

        private void keepSetting()
        {

        }

        public bool KeepAspectRatio
        {
            get { return keepAspectRatio; }
            set
            {
                // Every setter here raises a change only when the value actually differs, so
                // bindings do not loop.
                if (keepAspectRatio != value)
                {
                    keepAspectRatio = value;
                    RaisePropertyChanged(() => KeepAspectRatio);
                }
            }
        }

        public bool GroupAsSingleObject
        {
            get { return groupAsSingleObject; }
            set
            {
                if (groupAsSingleObject != value)
                {
                    groupAsSingleObject = value;
                    RaisePropertyChanged(() => GroupAsSingleObject);
                    // The recursive preview image switches between grouped and ungrouped variants,
                    // so it is refreshed with this flag.
                    RaisePropertyChanged(() => this.WeedingBoxImagePath);
                }
            }
        }

        public double? HorizontalLength
        {
            get { return horizontalLength; }
            set
            {
                // Null input is ignored, so once set the length cannot be cleared through this
                // property.
                if (value.HasValue && horizontalLength != value)
                {
                    double valueToSet = value.Value;
                    // With the ratio locked, the other side is scaled by the same factor: from 100
                    // x 50, setting 200 gives vertical 50 * 200 / 100 = 100.
                    if (this.keepAspectRatio)
                    {
                        // With either side null or zero the ratio is undefined, so the whole
                        // assignment is dropped and the new horizontal value is not stored.
                        if (this.verticalLength == null || this.verticalLength == 0 ||
                            this.horizontalLength == null || this.horizontalLength == 0)
                        {
                            return;
                        }

                        double tmpVerticalLength = this.verticalLength.Value * valueToSet / this.horizontalLength.Value;
                        // The scaled side is clamped to the length range, so at the limits the
                        // ratio is not preserved exactly; the value being set is not clamped here.
                        this.verticalLength = ValidationManager.ValidateRange(tmpVerticalLength, this.LengthMaxValue, this.LengthMinValue);
                        RaisePropertyChanged(() => VerticalLength);
                    }
                    horizontalLength = valueToSet;
                    RaisePropertyChanged(() => HorizontalLength);
                }
            }
        }

        public double? VerticalLength
        {
            get { return verticalLength; }
            set
            {
                // Mirrors HorizontalLength: null input is ignored, and a locked ratio rescales the
                // horizontal side.
                if (value.HasValue && verticalLength != value)
                {
                    double valueToSet = value.Value;
                    if (this.keepAspectRatio)
                    {
                        if (this.verticalLength == null || this.verticalLength == 0 ||
                            this.horizontalLength == null || this.horizontalLength == 0)
                        {
                            return;
                        }

                        // From 100 x 50, setting vertical to 25 gives horizontal 100 * 25 / 50 =
                        // 50, then clamped to the length range.
                        double tmpHorizontalLength = this.horizontalLength.Value * valueToSet / this.verticalLength.Value;
                        this.horizontalLength = ValidationManager.ValidateRange(tmpHorizontalLength, this.LengthMaxValue, this.LengthMinValue);
                        RaisePropertyChanged(() => HorizontalLength);
                    }
                    verticalLength = valueToSet;
                    RaisePropertyChanged(() => VerticalLength);
                }
            }
        }

        public double? OffsetSpacing
        {
            get { return offsetSpacing; }
            set
            {
                // Unlike the lengths, spacings accept null, which createWeedingBox later replaces
                // with its default.
                if (offsetSpacing != value)
                {
                    offsetSpacing = value;
                    RaisePropertyChanged(() => OffsetSpacing);
                }
            }
        }

        public double? ObjectSpacing
        {
            get { return objectSpacing; }
            set
            {
                if (objectSpacing != value)
                {
                    objectSpacing = value;
                    RaisePropertyChanged(() => ObjectSpacing);
                }
            }
        }

        /// <summary>
        /// Limits and steps are read live from UnitManager, so they reflect the current unit;
        /// RaisePropertyChangedByUnit tells bindings to re-read them.
        /// </summary>
        public double SpacingStep => UnitManager.Instance.WeedingBoxSpacingStep;
        public double LengthStep => UnitManager.Instance.WeedingBoxLengthStep;
        public double Decimal => UnitManager.Instance.Decimal;
        public string Unit => UnitManager.Instance.DisplayString;
        public double SpacingMinValue => UnitManager.Instance.WeedingBoxSpacingMinValue;
        public double SpacingMaxValue => UnitManager.Instance.WeedingBoxSpacingMaxValue;
        public double LengthMinValue => UnitManager.Instance.WeedingBoxLengthMinValue;
        public double LengthMaxValue => UnitManager.Instance.WeedingBoxLengthMaxValue;
        public double ObjectSpacingMinValue => UnitManager.Instance.WeedingBoxObjectSpacingMinValue;
        public double ObjectSpacingMaxValue => UnitManager.Instance.WeedingBoxObjectSpacingMaxValue;
        /// <summary>
        /// Both branches notify the same ten properties and differ only in order: inches raise the
        /// minimums before the maximums, while other units raise the maximums first.
        /// </summary>
        private void RaisePropertyChangedByUnit(UnitConverter.Unit toUnit)
        {
            if (toUnit == UnitConverter.Unit.Inch)
            {
                RaisePropertyChanged(() => SpacingStep);
                RaisePropertyChanged(() => LengthStep);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => SpacingMinValue);
                RaisePropertyChanged(() => LengthMinValue);
                RaisePropertyChanged(() => ObjectSpacingMinValue);
                RaisePropertyChanged(() => SpacingMaxValue);
                RaisePropertyChanged(() => LengthMaxValue);
                RaisePropertyChanged(() => ObjectSpacingMaxValue);
            }
            else
            {
                RaisePropertyChanged(() => SpacingStep);
                RaisePropertyChanged(() => LengthStep);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => SpacingMaxValue);
                RaisePropertyChanged(() => LengthMaxValue);
                RaisePropertyChanged(() => ObjectSpacingMaxValue);
                RaisePropertyChanged(() => SpacingMinValue);
                RaisePropertyChanged(() => LengthMinValue);
                RaisePropertyChanged(() => ObjectSpacingMinValue);
            }
        }

        /// <summary>
        /// Assigned once in initialValueSetting.
        /// </summary>
        public ObservableCollection<PropertyDisplayObject<WeedBoxType>> WeedingBoxTypeCollection { get; private set; }

        public PropertyDisplayObject<WeedBoxType> SelectedWeedingBoxType
        {
            get
            {
                return selectedWeedingBoxType;
            }

            set
            {
                // The preview image and the three enable flags all derive from the selected type,
                // so each is re-raised with it.
                if (selectedWeedingBoxType != value)
                {
                    selectedWeedingBoxType = value;
                    RaisePropertyChanged(() => SelectedWeedingBoxType);
                    RaisePropertyChanged(() => this.WeedingBoxImagePath);
                    RaisePropertyChanged(() => this.ShouldEnableForFixedSize);
                    RaisePropertyChanged(() => this.ShouldEnableForExternalOffset);
                    RaisePropertyChanged(() => this.ShouldEnableForRecursive);
                }
            }
        }

        public string WeedingBoxImagePath
        {
            get
            {
                // The service is resolved on every read rather than cached.
                var imagePathService = CDI.Resolve<IImagePathService>();
                return imagePathService.GetImagePath(this.GetPreviewImageKey());
            }
        }

        private ImageResourceTypes GetPreviewImageKey()
        {
            // EXTERNAL_OFFSET and FIXED_SIZE map to fixed images; RECURSIVE and any other type
            // fall to the default branch, which picks the grouped or ungrouped image.
            return this.selectedWeedingBoxType.ModelValue switch
            {
                WeedBoxType.EXTERNAL_OFFSET => ImageResourceTypes.WeedingBox_Size_Spacing,
                WeedBoxType.FIXED_SIZE => ImageResourceTypes.WeedingBox_Size_Rectangle,
                _ => (this.groupAsSingleObject == true ? ImageResourceTypes.WeedingBox_Divider_Group : ImageResourceTypes.WeedingBox_Divider_Ungroup),
            };
        }

        /// <summary>
        /// Of this flag and the two below, at most one is true for a given selection; each throws
        /// if no type is selected.
        /// </summary>
        public bool ShouldEnableForFixedSize
        {
            get
            {
                return selectedWeedingBoxType.ModelValue == WeedBoxType.FIXED_SIZE;
            }
        }

        public bool ShouldEnableForExternalOffset
        {
            get
            {
                return selectedWeedingBoxType.ModelValue == WeedBoxType.EXTERNAL_OFFSET;
            }
        }

        public bool ShouldEnableForRecursive
        {
            get
            {
                return selectedWeedingBoxType.ModelValue == WeedBoxType.RECURSIVE;
            }
        }
    }
}
