/*
 * Backs the image trace dialog: it holds the trace options the user picks, drives an
 * ImageTraceCanvasViewModel that previews and executes the trace, and on OK draws the traced
 * figures onto the main canvas. Each public constructor records the image source (a local file,
 * scanned data or an existing image figure) and then builds the trace canvas, which calls back
 * once its manager exists so the first preview can run. OKButtonEnabled is the shared state that
 * ties this together: a successful preview sets it, any option or area change clears it, and the
 * single OK/Preview button either commits or previews again. Committing dismisses the dialog and
 * then, on the main canvas UI context with history writing suspended, adds an optional background
 * image and draws, positions and groups the traced figures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using System.Threading.Tasks;
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using static RenveLor.Core.Models.ImageTraceManager;
using RenveLor.Core.Services;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.CanvasDrawMessages;
using ScanCanvas;
using ScanCanvas.Figure.UnionDivide;
using static ScanCanvas.Geometry.UnitConverter;
using ScanCanvas.Messages;
using RenveLor.Resources.Strings;
using ScanCanvas.Structures;
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
	using ImageTraceManager = RenveLor.Core.Models.ImageTraceManager;
	using Resources = RenveLor.Resources.Strings.Resources;
	public class ImageTraceDialogViewModel : MvxViewModel, IDisposable
	{
        /// <summary>
        /// Set to true only after a trace has been committed and the dialog dismissed; cancel and
        /// any trace-type change set it back to false.
        /// </summary>
        public bool IsCloseParentDialog;
        /// <summary>
        /// True while the current trace-type change moves away from the EIT option; the options
        /// command then resets the trace canvas and previews with changeTraceMode set.
        /// </summary>
        private bool IsChangeEitToNIT;
        /// <summary>
        /// Raised by PreviewImageTrace when an EIT preview fails (E006); the options command reads
        /// it to fall back to the first trace type and then clears it.
        /// </summary>
        private bool IsEitDllError;
        /// <summary>
        /// Set by the SelectedTraceType setter on a real change and cleared by
        /// TracingOptionsSelectedCommand, so the command does nothing when the selection did not
        /// actually change.
        /// </summary>
        private bool IsChangeFlag;
        private CanvasViewModel canvasViewModel;
        private IMessageDialogService messageDialogService;
        private IBaseDialogService baseDialogService;
        private IImageService imageService;

        /// <summary>
        /// Used for an image file picked from disk; the path drives both the shown file name and
        /// the bytes read in ImageBinData.
        /// </summary>
        public ImageTraceDialogViewModel(IBaseDialogService baseDialogService, string imageFilePath, CanvasViewModel canvasViewModel) : this(baseDialogService, canvasViewModel)
        {
			// The source type and path must be set before initImageTraceCanvasViewModel, because
			// that call reads ImageDataForImageTrace, which branches on sourceDataType.
			sourceDataType = ImageTraceSourceDataType.LOCAL_FILE;
			ImageFilePath = imageFilePath;
			initImageTraceCanvasViewModel();
        }

        /// <summary>
        /// Used for scanned data; its bytes go to the trace canvas unchanged, and its Dpi is passed
        /// along with them.
        /// </summary>
        public ImageTraceDialogViewModel(IBaseDialogService baseDialogService, ScanData scanData, CanvasViewModel canvasViewModel) : this(baseDialogService, canvasViewModel)
        {
			sourceDataType = ImageTraceSourceDataType.SCANNED_DATA;
			ImageFilePath = "";
			scanImageData = scanData;
			initImageTraceCanvasViewModel();
        }

		/// <summary>
		/// Used when tracing an image figure already on the canvas; the traced result is later
		/// placed at that figure's position and stacking order.
		/// </summary>
		public ImageTraceDialogViewModel(IBaseDialogService baseDialogService, IFreeForm freeForm, CanvasViewModel canvasViewModel) : this(baseDialogService, canvasViewModel)
		{
			sourceDataType = ImageTraceSourceDataType.IMAGE_DATA;
			// An image figure is already on the canvas, so pasting another background copy is
			// switched off and the checkbox is disabled; OKButtonProc uses the existing figure as
			// the background instead.
			ShouldPasteBackgroundImage = false;
			PasteBackgroundImageEnabled = false;
			ImageFilePath = "";
			imageFreeForm = freeForm;
			initImageTraceCanvasViewModel();
		}

        /// <summary>
        /// Shared setup that runs before each public constructor body: resolves services and fills
        /// the option lists and defaults, but does not create the trace canvas, since the image
        /// source is not known yet.
        /// </summary>
        private ImageTraceDialogViewModel(IBaseDialogService baseDialogService, CanvasViewModel canvasViewModel)
		{
			this.canvasViewModel = canvasViewModel;
			this.baseDialogService = baseDialogService;
			messageDialogService = CDI.Resolve<IMessageDialogService>();
			imageService = CDI.Resolve<IImageService>();

			TraceTypeCollection = new TraceProcTypeDisplayObjectCreator().CreatePropertyObservableCollection();
			// Both collections are indexed at 0 here, so each creator must return at least one
			// item or construction throws.
			selectedTraceType = TraceTypeCollection[0];
			SmoothingLevelCollection = new SmoothingLevelDisplayObjectCreator().CreatePropertyObservableCollection();
			selectedSmoothingLevel = SmoothingLevelCollection[0];

			// Defaults are assigned to the backing fields so that the setters' side effects
			// (change notifications, clearing the OK state, canvas calls in VisibleChecked) do not
			// run before the trace canvas exists.
			selectedColorCount = 5;
			shouldIncludeBackground = false;
			traceOutsideEdge = true;
			cropChecked = false;
			addDrawChecked = false;
			deleteDrawChecked = true;
			eraserChecked = false;
			visibleChecked = false;
		}

		/// <summary>
		/// Creates the trace canvas from the current image bytes and subscribes to its two events;
		/// Dispose removes exactly these two handlers.
		/// </summary>
		private void initImageTraceCanvasViewModel()
		{
			ImageTraceCanvasViewModel = new ImageTraceCanvasViewModel(ImageDataForImageTrace, scanImageData?.Dpi);
			ImageTraceCanvasViewModel.OnManagerInitialized += ImageTraceCanvasViewModel_OnManagerInitialized;
			ImageTraceCanvasViewModel.OnCreateDrawData += ImageTraceCanvasViewModel_OnCreateDrawData;
		}

		/// <summary>
		/// Runs once the trace canvas manager exists: it registers handlers so that finishing a
		/// stretch or move of the trace area clears the OK state, then queues the first preview.
		/// </summary>
		private void ImageTraceCanvasViewModel_OnManagerInitialized()
		{
			canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(ImageTraceCanvasViewModel.ImageTraceCanvasManager, this);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_StretchEnd>(AreaChangeEndedMessageReceiver, (int)SCMessageType.SCObject_StretchEnd);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_MoveEnd>(AreaChangeEndedMessageReceiver, (int)SCMessageType.SCObject_MoveEnd);
			canvasDrawMessageReceiver.AddReceiverWithValidation<ElementModeMessage_MoveEnd>(AreaChangeEndedMessageReceiver, (int)SCMessageType.ElementMode_MoveEnd);
			// The preview is posted to the main thread and waits 1 ms first, so it runs on a later
			// turn after this initialization handler has returned rather than inside it.
			InvokeOnMainThreadAsync(new Action(async () =>
			{
				await Task.Delay(1);
				PreviewImageTrace();
			}));
		}

		/// <summary>
		/// Drawing on the trace canvas changes what would be traced, so the last preview no longer
		/// matches and the button goes back to Preview.
		/// </summary>
		private void ImageTraceCanvasViewModel_OnCreateDrawData()
		{
			OKButtonEnabled = false;
		}

		private void AreaChangeEndedMessageReceiver(SCMessageSCObjNoResult msg)
		{
			OKButtonEnabled = false;
		}

		/// <summary>
		/// Doubles as the 'preview is current' flag: true only after a SUCCESS preview, and cleared
		/// by every change to options, area or drawing.
		/// </summary>
		bool okButtonEnabled;
		bool OKButtonEnabled
		{
			get => okButtonEnabled;
			// Only OKPreviewButtonTitle is notified, since this private property is not bound
			// directly.
			set
			{
				okButtonEnabled = value;
				RaisePropertyChanged(() => OKPreviewButtonTitle);
			}
		}

		public string OKPreviewButtonTitle
		{
			get
			{
				if (OKButtonEnabled)
				{
					return Resources.BUTTON_TITLE_OK;
				}
				else
				{
					return Resources.BUTTON_TITLE_PREVIEW;
				}
			}
		}

		/// <summary>
		/// Runs a preview with the current options, refreshes the size labels and turns the result
		/// code into a dialog; only SUCCESS enables OK, and result codes without a case here leave
		/// the state unchanged.
		/// </summary>
		private void PreviewImageTrace(bool changeTraceMode = false)
		{
			// The color count is cast to int here; it is already a whole number because the
			// SelectedColorCount setter rounds it.
			ImageTraceResult result = ImageTraceCanvasViewModel.PreviewImageTrace(SelectedTraceType.ModelValue, (int)SelectedColorCount, ShouldIncludeBackground, TraceOutsideEdge, SelectedSmoothingLevel.ModelValue, changeTraceMode);
			// Width and height are refreshed before the result is checked, so the labels update
			// even when the preview fails.
			RaisePropertyChanged(() => ImageWidthWithUnit);
			RaisePropertyChanged(() => ImageHeightWithUnit);
			switch(result){
				case ImageTraceResult.E001_FILE_OPEN_FAILED:
				case ImageTraceResult.E002_FILE_TYPE_INVALID:
				{
					messageDialogService.ShowError(ErrorCode.E12002, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
					break;
				}
				case ImageTraceResult.E003_IMAGETRACE_PROC_FAILED:
				{
					messageDialogService.ShowError(ErrorCode.E12003, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
					break;
				}
				case ImageTraceResult.E004_PREVIEW_PROC_FAILED:
				{
					messageDialogService.ShowError(ErrorCode.E12004, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
					break;
				}
				// An EIT failure returns early after flagging IsEitDllError, so
				// TracingOptionsSelectedCommand can revert to the first trace type and preview
				// again.
				case ImageTraceResult.E006_PREVIEW_PROC_FAILED_EIT:
				{
					messageDialogService.ShowError(ErrorCode.E12008, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
					IsEitDllError = true;
					return;
				}
				// The graph cut result only warns and does not enable OK; OKButtonProc likewise
				// treats this code as non-fatal when executing.
				case ImageTraceResult.N001_GRAPHCUT_FAILED:
				{
					messageDialogService.ShowWarning(ErrorCode.N12001);
					break;
				}
				case ImageTraceResult.SUCCESS:
				{
					OKButtonEnabled = true;
					break;
				}
			}
		}

        private bool shouldIncludeBackground;
        public bool ShouldIncludeBackground
        {
            get => shouldIncludeBackground;
            set
            {
                if (shouldIncludeBackground != value)
                {
                    shouldIncludeBackground = value;
                    RaisePropertyChanged(() => ShouldIncludeBackground);
                    OKButtonEnabled = false;
                }
            }
        }

        /// <summary>
        /// Starts true for file and scan sources; the image-figure constructor turns it off.
        /// </summary>
        private bool shouldPasteBackgroundImage = true;
        public bool ShouldPasteBackgroundImage
        {
            get => shouldPasteBackgroundImage;
            set
            {
                if (shouldPasteBackgroundImage != value)
                {
                    shouldPasteBackgroundImage = value;
                    RaisePropertyChanged(() => ShouldPasteBackgroundImage);
                }
            }
        }

        private bool traceOutsideEdge;
        public bool TraceOutsideEdge
        {
            get => traceOutsideEdge;
            set
            {
                if (traceOutsideEdge != value)
                {
                    traceOutsideEdge = value;
                    RaisePropertyChanged(() => TraceOutsideEdge);
                    OKButtonEnabled = false;
                }
            }
        }

        /// <summary>
        /// The outer-edge option is enabled under the same rule as the editing tools: only while
        /// the drawing is not in the visible state.
        /// </summary>
        public bool TraceOutsideEdgeEnabled
        {
            get => ShouldEnableForEIT;
        }

        private bool cropChecked;
        public bool CropChecked
        {
            get => cropChecked;
            set
            {
                if (cropChecked != value)
                {
                    cropChecked = value;
                    RaisePropertyChanged(() => CropChecked);
                }
            }
        }

        private bool addDrawChecked;
        public bool AddDrawChecked
        {
            get => addDrawChecked;
            set
            {
                if (addDrawChecked != value)
                {
                    addDrawChecked = value;
                    RaisePropertyChanged(() => AddDrawChecked);
                }
            }
        }

        private bool deleteDrawChecked;
        public bool DeleteDrawChecked
        {
            get => deleteDrawChecked;
            set
            {
                if (deleteDrawChecked != value)
                {
                    deleteDrawChecked = value;
                    RaisePropertyChanged(() => DeleteDrawChecked);
                }
            }
        }

        private bool eraserChecked;
        public bool EraserChecked
        {
            get => eraserChecked;
            set
            {
                if (eraserChecked != value)
                {
                    eraserChecked = value;
                    RaisePropertyChanged(() => EraserChecked);
                }
            }
        }

        private bool visibleChecked;
        /// <summary>
        /// Switches the trace canvas between edit and view states; the editing commands and the
        /// outer-edge option all depend on ShouldEnableForEIT, so their enabled state is refreshed
        /// here.
        /// </summary>
        public bool VisibleChecked
        {
            get => visibleChecked;
            set
            {
                if (visibleChecked != value)
                {
                    visibleChecked = value;
                    // Turning visibility on hides the ink layer and leaves element mode; turning
                    // it off restores crop (element) mode if crop was active, otherwise shows the
                    // ink layer again.
                    if (visibleChecked)
					{
						ImageTraceCanvasViewModel.HiddenInkCanvas();
						ImageTraceCanvasViewModel.EndElementMode();
					}
					else if (CropChecked)
					{
						ImageTraceCanvasViewModel.EnterElementMode();
					}
                    else
					{
                        ImageTraceCanvasViewModel.VisibleInkCanvas();
                    }
                    RaisePropertyChanged(() => VisibleChecked);
                    CropCommand.RaiseCanExecuteChanged();
                    AddDrawCommand.RaiseCanExecuteChanged();
                    DeleteDrawCommand.RaiseCanExecuteChanged();
                    EraserCommand.RaiseCanExecuteChanged();
                    AllClearCommand.RaiseCanExecuteChanged();
					RaisePropertyChanged(() => ShouldEnableForEIT);
					RaisePropertyChanged(() => TraceOutsideEdgeEnabled);
                }
            }
        }

        public ObservableCollection<PropertyDisplayObject<SmoothingLevel>> SmoothingLevelCollection { get; private set; }

        private PropertyDisplayObject<SmoothingLevel> selectedSmoothingLevel;
        /// <summary>
        /// Changing the level only clears the OK state so the next click previews again.
        /// </summary>
        public PropertyDisplayObject<SmoothingLevel> SelectedSmoothingLevel
        {
            get => selectedSmoothingLevel;
            set
            {
                if (selectedSmoothingLevel != value)
                {
                    selectedSmoothingLevel = value;
                    OKButtonEnabled = false;
                }
            }
        }

        public ObservableCollection<PropertyDisplayObject<TraceProcType>> TraceTypeCollection { get; private set; }

        private PropertyDisplayObject<TraceProcType> selectedTraceType;
        /// <summary>
        /// Moving away from the EIT option resets the EIT-only tools and the smoothing level before
        /// the new type is stored; the preview itself is left to TracingOptionsSelectedCommand.
        /// </summary>
        public PropertyDisplayObject<TraceProcType> SelectedTraceType
        {
            get => selectedTraceType;
            set
            {
                if (selectedTraceType != value)
                {
                    IsChangeFlag = true;
                    IsCloseParentDialog = false;
                    // The old value is checked here, before selectedTraceType is overwritten a few
                    // lines down.
                    if(selectedTraceType.ModelValue == TraceProcType.EIT_OPTION) 
					{
                        IsChangeEitToNIT = true;
                        CropChecked = false;
                        TraceOutsideEdge = true;
						AddDrawChecked = false;
						DeleteDrawChecked = true;
						EraserChecked = false;
						VisibleChecked = false;
						// The field is set directly so the setter's clearing of the OK state is
						// skipped; the change is announced by hand on the next line.
						selectedSmoothingLevel = SmoothingLevelCollection[0];
						RaisePropertyChanged(() => SelectedSmoothingLevel);
						RaisePropertyChanged(() => TraceOutsideEdgeEnabled);
					}
                    else
					{
                        IsChangeEitToNIT = false;
                    }
					selectedTraceType = value;
					RaisePropertyChanged(() => SelectedTraceType);
                    RaisePropertyChanged(() => CheckBoxIncludeBackgroundIsEnable);
                    RaisePropertyChanged(() => IsNormalSelected);
                    RaisePropertyChanged(() => IsEitSelected);
                }
            }
        }

        public bool CheckBoxIncludeBackgroundIsEnable
        {
            get => selectedTraceType.Equals(TraceProcType.COLOR_OPTION);
        }

        PropertyBindableCommand<PropertyDisplayObject<TraceProcType>> tracingOptionsSelectedCommand;
        public PropertyBindableCommand<PropertyDisplayObject<TraceProcType>> TracingOptionsSelectedCommand
        {
            // Runs after the selection has changed: it re-previews, falls back to the first trace
            // type when the EIT preview failed, and shows the ink layer only for the EIT option.
            get => tracingOptionsSelectedCommand ??
                (tracingOptionsSelectedCommand = new PropertyBindableCommand<PropertyDisplayObject<TraceProcType>>((selectedItem) =>
                {
                    if(IsChangeFlag)
					{
						// When leaving EIT, the trace canvas is reset without keeping the crop,
						// and OK is set true ahead of the preview; a failed preview leaves it in
						// that state.
						if (IsChangeEitToNIT)
						{
							ImageTraceCanvasViewModel.ResetAll(false);
							OKButtonEnabled = true;
						}
						RaisePropertyChanged(() => CheckBoxIncludeBackgroundIsEnable);
						PreviewImageTrace(IsChangeEitToNIT);
                        // After an EIT failure, the tools, smoothing level and trace type are
                        // reset through their fields, the image is reloaded and a normal preview
                        // is run, so the dialog stays usable.
                        if (IsEitDllError)
						{
							CropChecked = false;
							AddDrawChecked = false;
							DeleteDrawChecked = true;
							EraserChecked = false;
							VisibleChecked = false;
							selectedSmoothingLevel = SmoothingLevelCollection[0];
							selectedTraceType = TraceTypeCollection[0];
                            UpdateImage();
							RaisePropertyChanged(() => CheckBoxIncludeBackgroundIsEnable);
							RaisePropertyChanged(() => SelectedTraceType);
                            PreviewImageTrace(false);
							IsEitDllError = false;
						}
						RaisePropertyChanged(() => IsNormalSelected);
						RaisePropertyChanged(() => IsEitSelected);
						IsChangeFlag = false;
                        // The ink layer is only shown for the EIT option, so it is hidden for the
                        // other options.
                        if(IsEitSelected)
                            ImageTraceCanvasViewModel.VisibleInkCanvas();
                        else
						    ImageTraceCanvasViewModel.HiddenInkCanvas();
					}
                }));
        }

        private double selectedColorCount;
        /// <summary>
        /// The value is rounded half away from zero, so 4.5 becomes 5 and 3.4 becomes 3; the
        /// comparison uses the unrounded value, so setting 5.2 while 5 is stored still raises a
        /// change.
        /// </summary>
        public double SelectedColorCount
        {
            get => selectedColorCount;
            set
            {
                if (selectedColorCount != value)
				{
                    var rounded = Math.Round(value, MidpointRounding.AwayFromZero);
					selectedColorCount = rounded;
					RaisePropertyChanged(() => SelectedColorCount);
                    OKButtonEnabled = false;
                }
            }
        }

        private string imageFilePath;
        public string ImageFilePath
        {
            get => imageFilePath;
            set
            {
                if(imageFilePath!=value){

                    imageFilePath = value;
                    RaisePropertyChanged(() => ImageFileName);
                }
            }
        }

        /// <summary>
        /// The label comes from the source: the file name for a local file, a fixed resource label
        /// for scanned data, or the figure name for an image figure.
        /// </summary>
        public string ImageFileName
        {
            get
			{
				switch (sourceDataType)
				{
					case ImageTraceSourceDataType.LOCAL_FILE:
						return Path.GetFileName(imageFilePath);
					case ImageTraceSourceDataType.SCANNED_DATA:
						return Resources.LABEL_SCANNED_DATA_FILE_NAME;
					case ImageTraceSourceDataType.IMAGE_DATA:
						return imageFreeForm.Name;
					default:
						return "";
				}
			}
        }

        private RenveLor.Core.Models.ScanData scanImageData;
        private IFreeForm imageFreeForm;
        private ImageTraceSourceDataType sourceDataType;

        private CanvasDrawMessageReceiver canvasDrawMessageReceiver;

        /// <summary>
        /// Bounds for the color count control; the SelectedColorCount setter itself does not clamp
        /// to them.
        /// </summary>
        public int ColorCountMaxValue
        {
            get => 20;
        }

        public int ColorCountMinValue
        {
            get => 2;
        }

        public bool IsNormalSelected
        {
            get => (SelectedTraceType.ModelValue != TraceProcType.EIT_OPTION);
        }

        public bool IsEitSelected
        {
            get => (SelectedTraceType.ModelValue == TraceProcType.EIT_OPTION);
        }

        /// <summary>
        /// The editing tools and the outer-edge option are enabled only while the drawing is not in
        /// the visible state.
        /// </summary>
        public bool ShouldEnableForEIT
        {
            get => !VisibleChecked;
        }

        public ImageTraceCanvasViewModel ImageTraceCanvasViewModel
        {
            get;
            private set;
        }

        public bool PasteBackgroundImageEnabled
        {
            get;
            private set;
        } = true;



        /// <summary>
        /// Undoes what initImageTraceCanvasViewModel and the manager callback set up; the receiver
        /// is null if the manager never finished initializing, hence the null-conditional call.
        /// </summary>
        public void Dispose()
		{
			ImageTraceCanvasViewModel.OnManagerInitialized -= ImageTraceCanvasViewModel_OnManagerInitialized;
			ImageTraceCanvasViewModel.OnCreateDrawData -= ImageTraceCanvasViewModel_OnCreateDrawData;
			canvasDrawMessageReceiver?.Dispose();
			ImageTraceCanvasViewModel.Dispose();
		}

		/// <summary>
		/// Converts the selected area width from SC units to image scale with ScaleForImageTrace,
		/// then formats it with the current unit.
		/// </summary>
		public string ImageWidthWithUnit
		{
			get
			{
				return UnitManager.Instance.GetLengthWithUnitFromSC(ImageTraceCanvasViewModel.SelectedWidthSC * ScaleForImageTrace);
			}
		}

		public string ImageHeightWithUnit
		{
			get
			{
				return UnitManager.Instance.GetLengthWithUnitFromSC(ImageTraceCanvasViewModel.SelectedHeightSC * ScaleForImageTrace);
			}
		}


		/// <summary>
		/// The bytes are produced fresh on every read: a local file is read from disk each time,
		/// scanned data returns its stored bytes, and an image figure has its Base64 image decoded.
		/// </summary>
		private byte[] ImageBinData
		{
			get
			{
				switch(sourceDataType){
					case ImageTraceSourceDataType.LOCAL_FILE:
						return imageService.ReadImageByteData(ImageFilePath);
					case ImageTraceSourceDataType.SCANNED_DATA:
						return scanImageData.ByteData;
					default:
						return Convert.FromBase64String(imageFreeForm.Figure.Base64Image);
				}
			}
		}

		/// <summary>
		/// Scanned bytes go to the trace canvas unchanged, while file and figure images are first
		/// passed through the image service to get trace-ready bytes.
		/// </summary>
		private byte[] ImageDataForImageTrace
		{
			get
			{
				if (sourceDataType == ImageTraceSourceDataType.SCANNED_DATA)
				{
					return scanImageData.ByteData;
				}
				else
				{
					return imageService.GetImageByteDataForImageTrace(ImageBinData);
				}
			}
		}

		/// <summary>
		/// Recomputed from ImageBinData on each read, so every access for a local file reads the
		/// file again.
		/// </summary>
		private double ScaleForImageTrace
		{
			get => imageService.GetScaleForImageTrace(ImageBinData);
		}

        /// <summary>
        /// Feeds the current source into the existing trace canvas; used after the file or the
        /// trace type changes.
        /// </summary>
        private void UpdateImage()
		{
            ImageTraceCanvasViewModel.UpdateImage(ImageDataForImageTrace, scanImageData?.Dpi);
		}

        #region コマンド
        PropertyBindableCommand fileSelectButtonCommand;
		/// <summary>
		/// Available only when the source is a local file; a canceled picker returns an empty path
		/// and leaves everything unchanged.
		/// </summary>
		public PropertyBindableCommand FileSelectButtonCommand
		{
			get => fileSelectButtonCommand ??
				(fileSelectButtonCommand = new PropertyBindableCommand(() =>
				{
					CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
						GoogleAnalyticsConsts.GAAction_LoadFromPC);
					var filePath = ImageTraceManager.Instance.SelectFile(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
					if (!string.IsNullOrEmpty(filePath))
					{
						// A new file resets the editing tools to their defaults before the image
						// is reloaded and previewed, so old crop and drawing states do not carry
						// over.
						sourceDataType = ImageTraceSourceDataType.LOCAL_FILE;
						ImageFilePath = filePath;
						CropChecked = false;
						AddDrawChecked = false;
						DeleteDrawChecked = true;
						EraserChecked = false;
						VisibleChecked = false;
						UpdateImage();
						PreviewImageTrace(false);
                        if(IsEitSelected)
                            ImageTraceCanvasViewModel.VisibleInkCanvas();
                        else
						    ImageTraceCanvasViewModel.HiddenInkCanvas();
					}
				}, () => sourceDataType == ImageTraceSourceDataType.LOCAL_FILE));
		}

		PropertyBindableCommand zoomInCommand;
		public PropertyBindableCommand ZoomInCommand
		{
			get => zoomInCommand ??
				(zoomInCommand = new PropertyBindableCommand(() =>
				{
					ImageTraceCanvasViewModel.ZoomIn();
				}));
		}
		PropertyBindableCommand zoomOutCommand;
		public PropertyBindableCommand ZoomOutCommand
		{
			get => zoomOutCommand ??
				(zoomOutCommand = new PropertyBindableCommand(() =>
				{
					ImageTraceCanvasViewModel.ZoomOut();
				}));
		}

		PropertyBindableCommand cropCommand;
		public PropertyBindableCommand CropCommand
		{
			get => cropCommand ??
				(cropCommand = new PropertyBindableCommand(() =>
				{
					// Crop works in element mode, so the ink layer is hidden while it is active.
					ImageTraceCanvasViewModel.EnterElementMode();
					ImageTraceCanvasViewModel.HiddenInkCanvas();
				}, () => ShouldEnableForEIT));
		}
		PropertyBindableCommand addDrawCommand;
		public PropertyBindableCommand AddDrawCommand
		{
			get => addDrawCommand ??
				(addDrawCommand = new PropertyBindableCommand(() =>
				{
					ImageTraceCanvasViewModel.AddDrawArea();
				}, () => ShouldEnableForEIT));
		}
		PropertyBindableCommand deleteDrawCommand;
		public PropertyBindableCommand DeleteDrawCommand
		{
			get => deleteDrawCommand ??
				(deleteDrawCommand = new PropertyBindableCommand(() =>
				{
					ImageTraceCanvasViewModel.DeleteDrawArea();
				}, () => ShouldEnableForEIT));
		}
		PropertyBindableCommand eraserCommand;
		public PropertyBindableCommand EraserCommand
		{
			get => eraserCommand ??
				(eraserCommand = new PropertyBindableCommand(() =>
				{
					ImageTraceCanvasViewModel.Eraser();
				}, () => ShouldEnableForEIT));
		}
		PropertyBindableCommand allClearCommand;
		public PropertyBindableCommand AllClearCommand
		{
			get => allClearCommand ??
				(allClearCommand = new PropertyBindableCommand(() =>
				{
					ImageTraceCanvasViewModel.AllClear();
				}, () => ShouldEnableForEIT));
		}
		PropertyBindableCommand resetAllCommand;
		public PropertyBindableCommand ResetAllCommand
		{
			get => resetAllCommand ??
				(resetAllCommand = new PropertyBindableCommand(() =>
				{
					// The current crop state is passed so the canvas reset can take it into
					// account.
					ImageTraceCanvasViewModel.ResetAll(cropChecked);
				}, () => ShouldEnableForEIT));
		}
		PropertyBindableCommand visibleCommand;
		public PropertyBindableCommand VisibleCommand
		{
			get => visibleCommand ??
				(visibleCommand = new PropertyBindableCommand(() =>
				{
					// After toggling the drawing's visibility, the tools and the outer-edge option
					// that depend on ShouldEnableForEIT are re-evaluated.
					ImageTraceCanvasViewModel.VisibleDraw();
					AddDrawCommand.RaiseCanExecuteChanged();
					DeleteDrawCommand.RaiseCanExecuteChanged();
					EraserCommand.RaiseCanExecuteChanged();
					AllClearCommand.RaiseCanExecuteChanged();
					RaisePropertyChanged(() => TraceOutsideEdgeEnabled);
				}));
		}
		PropertyBindableCommand okPreviewCommand;
		public PropertyBindableCommand OKPreviewCommand
		{
			get => okPreviewCommand ??
				(okPreviewCommand = new PropertyBindableCommand(() =>
				{
					// One button for two steps: while the preview is current it commits the trace,
					// otherwise it runs a new preview.
					if (OKButtonEnabled)
					{
						OKButtonProc();
					}
					else
					{
						PreviewImageTrace();
					}
				}));
		}
		PropertyBindableCommand cancelCommand;

		/// <summary>
		/// Sends the OK event plus one event each for the paste-background choice and the trace
		/// option; smoothing level and outer-edge-only are sent only for the EIT option.
		/// </summary>
		void trackImageTraceEvent(IGoogleAnalyticsService gaService)
		{
			gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
				GoogleAnalyticsConsts.GAAction_OK);
			string onOffLabel = shouldPasteBackgroundImage.GetOnOffLabel();
			gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
				GoogleAnalyticsConsts.GAAction_PasteImageOnWorkArea, onOffLabel);

			string labelOfTracingOption;
			switch (SelectedTraceType.ModelValue)
			{
				case TraceProcType.COLOR_OPTION:
					labelOfTracingOption = GoogleAnalyticsConsts.GALabel_ImageTrace_Option_Color;
					break;
				case TraceProcType.EIT_OPTION:
					labelOfTracingOption = GoogleAnalyticsConsts.GALabel_ImageTrace_Option_EIT;
					break;
				// Every trace type other than color and EIT is reported as the outline option.
				default:
					labelOfTracingOption = GoogleAnalyticsConsts.GALabel_ImageTrace_Option_Outline;
					break;
			}
			gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
				GoogleAnalyticsConsts.GAAction_TracingOptions, labelOfTracingOption);

			if (IsEitSelected)
			{
				string tracingOutputLevelLabel;
				switch (SelectedSmoothingLevel.ModelValue)
				{
					case Models.ImageTraceManager.SmoothingLevel.MEDIUM:
						tracingOutputLevelLabel = GoogleAnalyticsConsts.GALabel_EIT_OutputTracingLevel_Middle;
						break;
					case Models.ImageTraceManager.SmoothingLevel.HIGH:
						tracingOutputLevelLabel = GoogleAnalyticsConsts.GALabel_EIT_OutputTracingLevel_High;
						break;
					// Any level other than medium and high is reported as low.
					default:
						tracingOutputLevelLabel = GoogleAnalyticsConsts.GALabel_EIT_OutputTracingLevel_Low;
						break;
				}
				gaService.TrackEvent(
					GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
					GoogleAnalyticsConsts.GAAction_OutputTracingLevel,
					tracingOutputLevelLabel);

				string onOffOfTraceOuterEdgeOnly = TraceOutsideEdge.GetOnOffLabel();
				gaService.TrackEvent(
					GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
					GoogleAnalyticsConsts.GAAction_TraceOuterEdgeOnly,
					onOffOfTraceOuterEdgeOnly);
			}
		}


		/// <summary>
		/// Commits the trace: checks that grouping is possible, executes the trace, and on success
		/// closes the dialog and hands drawing to the main canvas UI context.
		/// </summary>
		void OKButtonProc()
		{
			var gaService = CDI.Resolve<IGoogleAnalyticsService>();
			trackImageTraceEvent(gaService);

			// The traced figures will be grouped with a background image, so if something is
			// selected and grouping cannot run, the trace is stopped with an error before any work
			// is done.
			if (shouldPasteBackgroundImage || sourceDataType == ImageTraceSourceDataType.IMAGE_DATA)
			{
				if (!canvasViewModel.LayerTreeCollection.IsSelectionEmpty())
				{
					if (!canvasViewModel.LayerTreeViewModel.CanExecuteGroup())
					{
						messageDialogService.ShowError(ErrorCode.E12006, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
						return;
					}
				}
			}

			var resultAndValue = ImageTraceCanvasViewModel.ExecuteImageTrace(
				SelectedTraceType.ModelValue,
				(int)SelectedColorCount,
				shouldIncludeBackground,
				traceOutsideEdge,
				selectedSmoothingLevel.ModelValue);
			// SUCCESS and N001 both go ahead; every other code returns without closing the dialog,
			// and E004 and any unlisted code do so without a message.
			if (resultAndValue.Item1!=ImageTraceResult.SUCCESS && resultAndValue.Item1 != ImageTraceResult.N001_GRAPHCUT_FAILED)
			{
				switch(resultAndValue.Item1){
					case ImageTraceResult.E001_FILE_OPEN_FAILED:
					case ImageTraceResult.E002_FILE_TYPE_INVALID:
					{
						messageDialogService.ShowError(ErrorCode.E12002, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
						return;
					}
					case ImageTraceResult.E003_IMAGETRACE_PROC_FAILED:
					{
						messageDialogService.ShowError(ErrorCode.E12003, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
						return;
					}
					case ImageTraceResult.E004_PREVIEW_PROC_FAILED:
					{
						return;
					}
					case ImageTraceResult.E005_IMAGETRACE_PROC_FAILED_EIT:
					{
						messageDialogService.ShowError(ErrorCode.E12007, GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec);
						return;
					}
				}
				return;
			}
			// The dialog is dismissed before drawing; the work below is queued on the main canvas
			// UI context and runs while the indicator dialog is shown.
			IsCloseParentDialog = true;
			baseDialogService.Dismiss();

			var manager = canvasViewModel.CanvasManager;
			manager.UIContext.BeginInvoke(()=>
				{
					CDI.Resolve<IIndicatorDialogService>().ShowSynchronously(() => {
						// ブロック内の処理ではHistoryを書き込まない
						using (new HistoryProhibitManager(manager.HistoryManager))
						{
							// 画像取り込み成否に関わらず、背景指定がONならば背景画像を取り込む
							IFreeForm backgroundImageFreeForm = null;
							// A background image is added only when pasting is on and image import
							// is supported; for an image-figure source the existing figure takes
							// its place.
							if (shouldPasteBackgroundImage && CDI.Resolve<ISupportFunctionService>().IsImageImportSupported())
							{
								backgroundImageFreeForm = AddBackgroundImage();
							}
							if (sourceDataType == ImageTraceSourceDataType.IMAGE_DATA)
							{
								backgroundImageFreeForm = imageFreeForm;
							}

							// The traced figures are drawn at the selected area's top-left in SC
							// units, or at 0,0 for the EIT option.
							double drawUnitX = ImageTraceCanvasViewModel.SelectedLeftSC;
							double drawUnitY = ImageTraceCanvasViewModel.SelectedTopSC;

							if (IsEitSelected)
                            {
								drawUnitX = drawUnitY = 0;
                            }

							// 画像取り込みに成功した場合
							var tracedFreeFormList = ImageTraceManager.Instance.DrawImageTraceData(manager, resultAndValue.Item2, drawUnitX, drawUnitY, ScaleForImageTrace);

							if (sourceDataType == ImageTraceSourceDataType.IMAGE_DATA)
							{
								// For an image-figure source, the new figures are moved in
								// stacking order to the original image figure's parent, placed at
								// that figure.
								manager.ObjectZIndexImpl.MoveTo(tracedFreeFormList.ToList<IScanCanvasObject>(), imageFreeForm.Parent, imageFreeForm);
							}

							if (tracedFreeFormList != null && tracedFreeFormList.Count > 0)
							{
								// 背景指定がONならグループ化
								if (backgroundImageFreeForm != null)
								{
									// The background image and traced figures are grouped, after
									// which the selection is cleared so nothing stays selected.
									GroupTraceResult(tracedFreeFormList, backgroundImageFreeForm);
								}
								manager.SelectionImpl.ClearSelection();

								// 背景位置自動調整フラグを立てる
								if (sourceDataType == ImageTraceSourceDataType.SCANNED_DATA)
								{
									CanvasSettingManager.Instance.SetNeedAdjustPosition(manager, true);
								}

								if (sourceDataType == ImageTraceSourceDataType.IMAGE_DATA)
								{
									foreach (var figure in tracedFreeFormList)
									{
										// 現状の位置はImageTraceで取得した値が入っているので、
										// 原点が四角画像の左上に来るように移動する
										var origin = manager.CanvasManager.OriginForAdd;
										// Example: with OriginForAdd at (10,10) and the image
										// top-left at (50,30), a figure at (12,15) first moves to
										// (2,5) and then to (52,35).
										figure.MoveBy(-origin.X, -origin.Y);

										// 四角画像の左上に図形の原点(左上)を合わせる
										var boundsOfImage = imageFreeForm.Figure.GetActualBounds();
										figure.MoveBy(boundsOfImage.TopLeft.X, boundsOfImage.TopLeft.Y);
									}
								}
							}
						}
					});
				});
		}

		/// <summary>
		/// Selects the background first and then every traced figure, and groups that selection
		/// with an empty name.
		/// </summary>
		private void GroupTraceResult(List<IFreeForm> tracedFreeFormList, IFreeForm backgroundImageFreeForm)
		{
			var manager = canvasViewModel.CanvasManager;

			var selectList = new List<IScanCanvasObject>();
			selectList.Add(backgroundImageFreeForm);
			selectList.AddRange(tracedFreeFormList.ToList());
			// 背景画像とトレース図形をグループ化
			manager.SelectionImpl.ClearAndSelect(selectList.ToArray());
			manager.GroupImpl.Grouping("");
		}
		/// <summary>
		/// 背景画像作成
		/// 取得した画像の大きさをSC単位に変換
		/// 背景画像を作る
		/// </summary>
		/// <returns>背景図形</returns>
		IFreeForm AddBackgroundImage()
		{
			// Returns null when there are no image bytes; otherwise the pixel size is converted to
			// SC units per axis using the horizontal and vertical DPI, and the image is added at
			// OriginForAdd.
			var manager = canvasViewModel.CanvasManager;

			var imageBinData = ImageBinData;
			if (imageBinData == null)
				return null;
			var sizeAndDpi = imageService.GetImageSizeAndDpi(imageBinData);
			var sizePixel = sizeAndDpi.Item1;
			var dpi = sizeAndDpi.Item2;
			var sizeInSC = new DoubleSize(
					PixelToSC(sizePixel.W, dpi.HorizontalDpi),
					PixelToSC(sizePixel.H, dpi.VerticalDpi));

			var initPoint = manager.CanvasManager.OriginForAdd;
			return ManagerImplementer.AddImageElement(manager, imageBinData, initPoint.X, initPoint.Y, sizeInSC.W, sizeInSC.H);
		}

		/// <summary>
		/// Closes without tracing; only the cancel event is tracked and IsCloseParentDialog is left
		/// false.
		/// </summary>
		public PropertyBindableCommand CancelCommand
		{
			get => cancelCommand ??
				(cancelCommand = new PropertyBindableCommand(() =>
				{
					CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ImageTrace_Exec,
						GoogleAnalyticsConsts.GAAction_Cancel);
					IsCloseParentDialog = false;
					baseDialogService.Dismiss();
				}));
		}
        #endregion
	}
}
