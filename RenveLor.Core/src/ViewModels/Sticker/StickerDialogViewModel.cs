/*
 * View model for a sticker sheet wizard step that owns a StickerCanvasViewModel and exposes page
 * size choice, size fields for the current selection, keyboard shortcuts and the Cancel and Export
 * PDF footer buttons. Canvas events drive it: selection changes refresh every bound property, and
 * manager initialization builds the key map, which needs the canvas commands. Width and height
 * edits are clamped to UnitManager limits, may keep the aspect ratio, and resize the selection
 * through the canvas manager anchored at its top-left corner. Units and numeric limits come from
 * the UnitManager singleton, and analytics events are sent when an image is added and when a PDF
 * is exported.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using TORMENEX.Core.DisplayObject;
using TORMENEX.Core.Utils;
using RenveLor.Core.Models;

using MvvmCross;
using MvvmCross.Commands;

using RenveLor.Core.Services;
using RenveLor.Core.DisplayObjects;

using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using System.Collections.ObjectModel;


namespace RenveLor.Core.ViewModels.Sticker {
    public partial class StickerDialogViewModel : WizardDialogViewModel, IKeyCapturableViewModel{
        /// <summary>
        /// Injected service used by the Cancel button to close the dialog.
        /// </summary>
        private IBaseDialogService dialogService;

        private PropertyDisplayObject<CanvasAreaType> selectedPageSize;

        public StickerCanvasViewModel StickerCanvasViewModel {get; private set;}

        /// <summary>
        /// Subscribes to canvas events first, then fills the page size list in display order and
        /// selects its first entry, A4.
        /// </summary>
        public StickerDialogViewModel (IBaseDialogService service) {
            StickerCanvasViewModel = new StickerCanvasViewModel ();
            StickerCanvasViewModel.OnManagerInitialized += StickerDialogViewModel_OnManagerInitialized;
            StickerCanvasViewModel.SelectionChanged += CanvasViewModelSelectionChanged;
            dialogService = service;
            var pageSizeCollection = new List<CanvasAreaType>() {
                CanvasAreaType.A4,
                CanvasAreaType.PostCard,
                CanvasAreaType.Inch12,
                CanvasAreaType.Inch24,
                CanvasAreaType.Letter
            };

            var factory = new CanvasAreaTypeDisplayObjectCreator ();
            PageSizeCollection = factory.CreatePropertyObservableCollection (pageSizeCollection);
            // Assigns the field rather than the property, so the canvas PageSize is not set here.
            selectedPageSize = PageSizeCollection [0];

            // The aspect lock starts on, so an edit to one size field also scales the other.
            KeepAspectRatio = true;

            createFooterButtons ();
        }
        private void CanvasViewModelSelectionChanged () {
            // The selection drives StretchX, StretchY and ShouldEnableForCommon, so every binding
            // is refreshed.
            RaiseAllPropertiesChanged ();
        }
        
        public ObservableCollection<PropertyDisplayObject<CanvasAreaType>> PageSizeCollection {get; private set;}

        public PropertyDisplayObject<CanvasAreaType> SelectedPageSize {
            get {
                return selectedPageSize;
            }
            set {
                // Reference comparison; on a change the canvas gets the new size, but no
                // PropertyChanged is raised for SelectedPageSize itself.
                if(selectedPageSize != value) {
                    selectedPageSize = value;
                    StickerCanvasViewModel.PageSize = selectedPageSize.ModelValue;
                }
            }
        }

        private KeyBehaviorManager keyBehaviorManager;

        /// <summary>
        /// The key map reads the canvas commands, which need the canvas manager, so it is built
        /// once the manager exists; the size fields are refreshed for the new canvas.
        /// </summary>
        void StickerDialogViewModel_OnManagerInitialized ()
        {
            InitKeyDownBehavior ();
            RaiseAllPropertiesChanged ();
        }

        void InitKeyDownBehavior ()
        {
            keyBehaviorManager = new KeyBehaviorManager ();

            // Arrow keys pass their event args on to MoveByDirection; the remaining keys bind
            // canvas commands with two flags per entry.
            keyBehaviorManager.AddBehavior (SCKey.Up, (e) => {
                StickerCanvasViewModel.MoveByDirection (MovingDir.up, e);
            });

            keyBehaviorManager.AddBehavior (SCKey.Down, (e) => {
                StickerCanvasViewModel.MoveByDirection (MovingDir.down, e);
            });

            keyBehaviorManager.AddBehavior (SCKey.Left, (e) => {
                StickerCanvasViewModel.MoveByDirection (MovingDir.left, e);
            });

            keyBehaviorManager.AddBehavior (SCKey.Right, (e) => {
                StickerCanvasViewModel.MoveByDirection (MovingDir.right, e);
            });
                
            keyBehaviorManager.AddBehavior (SCKey.Z, true, false, StickerCanvasViewModel.UndoCommand);
            keyBehaviorManager.AddBehavior (SCKey.Y, true, false, StickerCanvasViewModel.RedoCommand);
            keyBehaviorManager.AddBehavior (SCKey.C, true, false, StickerCanvasViewModel.CopyCommand);
            keyBehaviorManager.AddBehavior (SCKey.X, true, false, StickerCanvasViewModel.CutCommand);
            keyBehaviorManager.AddBehavior (SCKey.V, true, false, StickerCanvasViewModel.PasteCommand);
            keyBehaviorManager.AddBehavior (SCKey.A, true, false, StickerCanvasViewModel.SelectAllCommand);
            // A is registered twice, differing only in the second flag: one entry selects all, the
            // other clears the selection.
            keyBehaviorManager.AddBehavior (SCKey.A, true, true, StickerCanvasViewModel.SelectionClearCommand);
            // Delete and Back both run DeleteCommand.
            keyBehaviorManager.AddBehavior (SCKey.Delete, false, false, StickerCanvasViewModel.DeleteCommand);
            keyBehaviorManager.AddBehavior (SCKey.Back, false, false, StickerCanvasViewModel.DeleteCommand);
        }

        public void ViewPreviewKeyDownHandler (object sender, SCKeyEventArgs e)
        {
            // keyBehaviorManager is assigned only in OnManagerInitialized, so key events must not
            // arrive before the canvas manager is ready.
            keyBehaviorManager.InvokeKeyAction (e);
        }

        public void ViewPreviewKeyUpHandler (object sender, SCKeyEventArgs e)
        {
        }

        public double? StretchX {
            get {
                // Width of the selected object converted from canvas units; null is passed to the
                // converter when nothing is selected.
                return UnitManager.Instance.ConvertUnitFromSC( StickerCanvasViewModel.SelectedObject?.ObjFrame.Bounds.Width );
            }
            set {
                // Null or unchanged values do nothing; any other value is clamped between
                // SizeMinValue and SizeMaxValue, with the limits passed max first.
                if (value != null && StretchX != value) {
                    var newValue = ValidationManager.ValidateRange (value.Value, SizeMaxValue, SizeMinValue);

                    // With the lock on, the height scales by the same factor: 40 by 20 with a new
                    // width of 60 gives height 20 * 60 / 40 = 30. If either side is null or zero,
                    // the edit is dropped.
                    if (KeepAspectRatio) {
                        if (StretchX != null && StretchY != null && StretchX != 0 && StretchY != 0) {
                            var newStretchY = StretchY.Value * newValue / StretchX.Value;
                            stretchXandY (newValue, newStretchY);
                        }
                        return;
                    }

                    stretchX (newValue);
                }
            }
        }

        public double? StretchY {
            get {
                return UnitManager.Instance.ConvertUnitFromSC( StickerCanvasViewModel.SelectedObject?.ObjFrame.Bounds.Height );
            }
            set {
                if (value != null && StretchY != value) {
                    var newValue = ValidationManager.ValidateRange (value.Value, SizeMaxValue, SizeMinValue);

                    if (KeepAspectRatio) {
                        if (StretchX != null && StretchY != null && StretchX != 0 && StretchY != 0) {
                            // Mirror of StretchX: width 40, height 20 and a new height of 10 give
                            // width 40 * 10 / 20 = 20.
                            var newStretchX = StretchX.Value * newValue / StretchY.Value;
                            stretchXandY (newStretchX, newValue);
                        }
                        return;
                    }

                    stretchY (newValue);
                }
            }
        }

        public System.Func<double, bool> ShouldUpdateValueOnLostFocusStretch {
            get {
                // A new predicate on each read; it accepts values in SizeMinValue..SizeMaxValue
                // inclusive, so exactly SizeMaxValue passes.
                var ret = new System.Func<double, bool> ((val) => {
                    return SizeMinValue <= val && val <= SizeMaxValue;
                });
                return ret;
            }
        }

        bool _keepAspectRatio;
        /// <summary>
        /// Plain flag with no change notification; it is read only when a size is set.
        /// </summary>
        public bool KeepAspectRatio {
            get {
                return _keepAspectRatio;
            }
            set {
                _keepAspectRatio = value;
            }
        }

        /// <summary>
        /// Resizes the selected group to both sizes in UnitManager's base unit, anchored at the top
        /// left, then refreshes both fields.
        /// </summary>
        void stretchXandY (double width, double height) {
            StickerCanvasViewModel.Manager.SCObjectImpl.StretchBySizeForGroup (width, height, PointPosition.TopLeft, UnitManager.Instance.BaseUnit);
            this.RaisePropertyChanged (() => StretchX);
            this.RaisePropertyChanged (() => StretchY);
        }

        /// <summary>
        /// Width only; the height is left as it is and only StretchX is refreshed.
        /// </summary>
        void stretchX (double width) {
            StickerCanvasViewModel.Manager.SCObjectImpl.StretchBySizeXForGroup (width, PointPosition.TopLeft, UnitManager.Instance.BaseUnit);
            this.RaisePropertyChanged (() => StretchX);
        }

        void stretchY (double height) {
            StickerCanvasViewModel.Manager.SCObjectImpl.StretchBySizeYForGroup (height, PointPosition.TopLeft, UnitManager.Instance.BaseUnit);
            this.RaisePropertyChanged (() => StretchY);
        }

        public string Unit {
            get {
                return UnitManager.Instance.DisplayString;
            }
        }

        public double Decimal {
            get {
                return UnitManager.Instance.Decimal;
            }
        }

        public double Step {
            get {
                return UnitManager.Instance.Step;
            }
        }

        public double SizeMinValue {
            get {
                return UnitManager.Instance.SizeMinValue;
            }
        }

        public double SizeMaxValue {
            get {
                return UnitManager.Instance.SizeMaxValue;
            }
        }

        public double DispSizeMinValue {
            get {
                // Fixed display bounds that do not depend on the current unit, unlike the
                // UnitManager-backed limits around them.
                return 0.0;
            }
        }

        public double DispSizeMaxValue {
            get {
                return 100000.0;
            }
        }

        public double PositionXMinValue {
            get {
                return UnitManager.Instance.PositionXMinValue;
            }
        }

        public double PositionXMaxValue {
            get {
                return UnitManager.Instance.PositionXMaxValue;
            }
        }

        public double PositionYMinValue {
            get {
                return UnitManager.Instance.PositionYMinValue;
            }
        }

        public double PositionYMaxValue {
            get {
                return UnitManager.Instance.PositionYMaxValue;
            }
        }

        public double DispPositionMinValue {
            get {
                return -100000.0;
            }
        }

        public double DispPositionMaxValue {
            get {
                return 100000.0;
            }
        }

        public double DistributeDistanceMinValue {
            get {
                return UnitManager.Instance.DistributeDistanceMinValue;
            }
        }

        public double DistributeDistanceMaxValue {
            get {
                return UnitManager.Instance.DistributeDistanceMaxValue;
            }
        }

        public bool ShouldEnableForCommon {
            get {
                // Passes the canvas view model's flag through; it is refreshed by
                // RaiseAllPropertiesChanged on each selection change.
                return StickerCanvasViewModel.ShouldEnableForCommon;
            }
        }

        PropertyBindableCommand addCommand;
        public PropertyBindableCommand AddCommand {
            get {
                // Created once on first read; the dialog service is resolved from the Mvx
                // container, not taken from the injected dialogService.
                if (addCommand == null) {
                    addCommand = new PropertyBindableCommand (() => {
                        Mvx.IoCProvider.Resolve<IBaseDialogService> ().ShowStickerAddDialog (StickerCanvasViewModel);
                    });
                }
                return addCommand;
            }
        }

        PropertyBindableCommand addImageCommand;
        public PropertyBindableCommand AddImageCommand {
            get {
                if (addImageCommand == null) {
                    addImageCommand = new PropertyBindableCommand (() => {
                        // The analytics event is sent before the import call, so it is recorded
                        // whatever the import does.
                        CDI.Resolve<IGoogleAnalyticsService> ().TrackEvent (GoogleAnalyticsConsts.GACategory_PC_Sticker, GoogleAnalyticsConsts.GAAction_AddLocalImage, "", 1);
                        ImportManager.Instance.SelectAndLoadImage (StickerCanvasViewModel.Manager);
                    });
                }
                return addImageCommand;
            }
        }

        public override string StepTitle {
            get {
                // This step shows no title.
                return null;
            }
        }

        public override string StepDescription {
            get {
                return Resources.Strings.Resources.LABEL_STICKER_DOCUMENT_DESCRIPTION;
            }
        }

        List<BaseDialogButton> commonButtonList;

        /// <summary>
        /// Built once in the constructor by createFooterButtons.
        /// </summary>
        public override List<BaseDialogButton> CommonButtonList {
            get {
                return commonButtonList;
            }
        }

        void createFooterButtons () {
            // Cancel dismisses through the injected service; Export PDF records the sheet size
            // first and then saves a PDF of the canvas with PDFExportMode.All.
            commonButtonList = new List<BaseDialogButton> () {
                new BaseDialogButton (Resources.Strings.Resources.BUTTON_TITLE_CANCEL, new System.Action (() => {
                    dialogService.Dismiss();
                }), BaseDialogButton.BaseDialogButtonStyleKind.Normal, true),
                new BaseDialogButton (Resources.Strings.Resources.BUTTON_TITLE_EXPORT_PDF, new System.Action (() => {
                    trackGAEvent ();
                    PDFManager.Instance.SelectAndSaveFile(StickerCanvasViewModel.Manager, PDFExportMode.All);
                }), BaseDialogButton.BaseDialogButtonStyleKind.Positive, true)
            };
        }

        private void trackGAEvent () {
            var ga = CDI.Resolve<IGoogleAnalyticsService> ();
            // A4 is the starting label, so any page size other than the five listed is also
            // reported as A4.
            string sheetSize = GoogleAnalyticsConsts.GALabel_Sticker_Sheet_A4;
            switch (selectedPageSize.ModelValue) {
                case CanvasAreaType.A4:
                    sheetSize = GoogleAnalyticsConsts.GALabel_Sticker_Sheet_A4;
                    break;
                case CanvasAreaType.PostCard:
                    sheetSize = GoogleAnalyticsConsts.GALabel_Sticker_Sheet_Postcard;
                    break;
                case CanvasAreaType.Inch12:
                    sheetSize = GoogleAnalyticsConsts.GALabel_Sticker_Sheet_12_12;
                    break;
                case CanvasAreaType.Inch24:
                    sheetSize = GoogleAnalyticsConsts.GALabel_Sticker_Sheet_12_24;
                    break;
                case CanvasAreaType.Letter:
                    sheetSize = GoogleAnalyticsConsts.GALabel_Sticker_Sheet_Letter;
                    break;
                default:
                    break;
            }
            // One event per export, labelled with the sheet size in effect when the button is
            // pressed.
            ga.TrackEvent (GoogleAnalyticsConsts.GACategory_PC_Sticker, GoogleAnalyticsConsts.GAAction_SheetSize, sheetSize, 1);
        }
    }
}
