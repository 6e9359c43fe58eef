/*
 * Hosts the sticker editing canvas on the first ScanCanvas manager. When the manager is
 * initialized, the class subscribes to history changes, registers five background mats, sets the
 * display options and sets the page size to A4, which applies the canvas type and zooms to fit.
 * Canvas selection messages are turned into a single SelectionChanged event. Commands for
 * clipboard, selection, delete, undo and redo are created lazily and act on the same Manager. Each
 * history change refreshes the undo and redo commands and re-zooms. StickerAddViewModel calls
 * AddSticker to place a finished sticker on the canvas.
 */
using RenveLor.Core.CanvasDrawMessages;
using RenveLor.Core.DisplayObjects.Sticker;
using RenveLor.Core.Models;
using RenveLor.Core.ViewModels;
using RenveLor.Core.ViewModels.Sticker;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using System;
using System.Linq;
using MvvmCross;
using ScanCanvas.Misc;
using RenveLor.Core.Services;
using RenveLor.Resources;

namespace RenveLor.Core.ViewModels.Sticker
{
	using Controls = RenveLor.Resources.Controls;
	public class StickerCanvasViewModel : DrawableViewModel
	{
		/// <summary>
		/// Serves as both the placement offset for new stickers and the divisor applied to mat
		/// sizes.
		/// </summary>
		public const int DEFAULT_POSITION_PIXEL = 40;

		CanvasDrawMessageReceiver canvasDrawMessageReceiver;

		/// <summary>
		/// Null until a manager exists, so members used before initialization must tolerate null.
		/// </summary>
		public ScanCanvas.Manager Manager => ManagerList.FirstOrDefault();

		public StickerCanvasViewModel() : base(15)
		{
			OnManagerInitialized += StickerCanvasViewModel_OnManagerInitialized;
		}

		~StickerCanvasViewModel()
		{
			OnManagerInitialized -= StickerCanvasViewModel_OnManagerInitialized;
			// SetMessageReceiver may not have run and Manager may not exist yet.
			canvasDrawMessageReceiver?.Dispose();
			if (Manager?.HistoryManager != null)
				Manager.HistoryManager.Changed -= HistoryManager_Changed;
		}

		private void AddMatToManager(CanvasMatType matType)
		{
			// Each mat size is divided by 40 and passed in millimetres. For example, a mat 800
			// wide is registered as 20.
			DoubleSize matSize = Manager.CanvasManager.CanvasBack.GetMatSize(matType);

			Manager.CanvasManager.AddMat(matType,
				Mvx.IoCProvider.Resolve<ICanvasAreaService>().GetCanvasMatImageName(matType),
				$"Mat2",
				matSize.W / DEFAULT_POSITION_PIXEL,
				matSize.H / DEFAULT_POSITION_PIXEL,
				UnitConverter.Unit.Milimeter
				);
		}

		private void StickerCanvasViewModel_OnManagerInitialized()
		{
			// Every history change from here on triggers HistoryManager_Changed, which refreshes
			// the undo and redo commands and re-zooms.
			Manager.HistoryManager.Changed += HistoryManager_Changed;

			// Background Mat
			AddMatToManager(CanvasMatType.LB18);
			AddMatToManager(CanvasMatType.LB36);
			AddMatToManager(CanvasMatType.LB45);
			AddMatToManager(CanvasMatType.LB60);
			AddMatToManager(CanvasMatType.LB110);

			// Option
			Manager.CanvasManager.BackColor = ColorTranslator.FromHtml(Controls.Colors.CanvasBackgroundColor).ToArgb();
			Manager.CanvasManager.BorderType = CanvasBackLineType.None;
			Manager.CanvasManager.BorderColor = ColorTranslator.FromHtml(Controls.Colors.CanvasPageBorderColor).ToArgb();
			Manager.CanvasManager.BorderVisible = true;
			Manager.CanvasManager.GridVisible = false;
			Manager.CanvasManager.RulerVisible = false;
			Manager.CanvasManager.IsGridSnap = false;
			Manager.CanvasManager.CutAreaVisible = false;
			Manager.CanvasManager.MatVisible = false;
			Manager.CanvasManager.ScrollEnabled = false;

			Manager.ModifierKeyDragConfig.Register(DragCondition.Move, false, false, true);
			Manager.ModifierKeyDragConfig.Register(DragCondition.Resize, true, false, false);

			// Runs last, after the mats are registered and the options are set, and goes through
			// the PageSize setter to apply the canvas type and zoom.
			PageSize = CanvasAreaType.A4;
		}

		public IScanCanvasObject SelectedObject
		{
			get
			{
				// Returns null when there is no manager or nothing is selected, the single item
				// when one is selected, and the selection group when several are selected.
				var selection = Manager?.SelectionManager;

				if (selection == null || selection.Items.Count == 0)
					return null;

				if (selection.Items.Count == 1)
				{
					return selection.Items[0];
				}
				else
				{
					return selection.SelectionGroup; // multiple selection
				}
			}
		}

		/// <summary>
		/// Gives the can-execute result for the cut, copy, delete and clear-selection commands.
		/// </summary>
		public bool ShouldEnableForCommon => SelectedObject != null;

		protected override void SetMessageReceiver()
		{
			canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(Manager, this);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionGroupMessage_ChangeProperty>(SelectionGroupChangePropertyMessageReceiver, (int)SCMessageType.SelectionGroup_ChangeProperty);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_Changed>(SelectionChangedReceiver, (int)SCMessageType.Selection_Changed);
			// Both kinds of selection change share one handler and raise SelectionChanged.
			canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_ChangedByLibray>(SelectionChangedReceiver, (int)SCMessageType.Selection_ChangedByLibray);
		}

		public event Action SelectionChanged;

		private void SelectionChangedReceiver(SelectionMessage_ChangedBase msg)
		{
			SelectionChanged?.Invoke();
		}

		private void SelectionGroupChangePropertyMessageReceiver(SelectionGroupMessage_ChangeProperty msg)
		{
			// Intermediate property-change operations are ignored, so listeners are notified only
			// once per change.
			if (msg.Operation != ChangePropOperation.Complete)
				return; //only complete message

			SelectionChanged?.Invoke();
		}

		public void MoveByDirection(MovingDir dir, SCKeyEventArgs e)
		{
			// Arrow keys with Ctrl held do nothing here.
			if (e.Ctrl == true) return;

			// Shift gives a step of 10, otherwise the step is 1. For example, Shift with left
			// gives dx = -10 and dy = 0.
			int distance = e.Shift ? 10 : 1;
			double dx = 0, dy = 0;

			switch (dir)
			{
				case MovingDir.left:
					dx = -distance;
					break;
				case MovingDir.up:
					dy = -distance;
					break;
				case MovingDir.right:
					dx = +distance;
					break;
				case MovingDir.down:
					dy = +distance;
					break;
			}

			// The optional duplicate and the move both run inside this scope, which is disposed
			// when the method returns.
			using var history = new HistoryProhibitManager(Manager.HistoryManager);

			if (e.Alt)
				Manager.Clipboard.Duplicate(0, 0);

			Manager.SCObjectImpl.MoveBy(dx, dy, CanvasViewModel.BaseUnit);

			// Cancel is called on the scope only for auto-repeated key events.
			if (e.IsRepeat)
				history.Cancel();
		}

		#region cutCommand

		PropertyBindableCommand cutCommand;

		public PropertyBindableCommand CutCommand
		{
			get
			{
				// Created on first access and cached, so every binding shares one command
				// instance.
				return cutCommand ?? (cutCommand = new PropertyBindableCommand(() =>
				{
					using var history = new HistoryProhibitManager(Manager.HistoryManager);

					Manager.Clipboard.Cut();
				}, CanActivateMenuCut));
			}
		}

		#endregion cutCommand

		#region pasteCommand

		PropertyBindableCommand pasteCommand;

		public PropertyBindableCommand PasteCommand
		{
			get
			{
				return pasteCommand ?? (pasteCommand = new PropertyBindableCommand(() =>
				{
					// Checks the clipboard again at run time, because it can empty after the
					// can-execute check.
					if (CanActivateMenuPaste())
						Manager.Clipboard.Paste();

				}, CanActivateMenuPaste));
			}
		}

		#endregion pasteCommand

		#region selectAllCommand

		PropertyBindableCommand selectAllCommand;

		public PropertyBindableCommand SelectAllCommand
		{
			get
			{
				return selectAllCommand ?? (selectAllCommand = new PropertyBindableCommand(() =>
				{
					Manager.SelectionImpl.SelectAll();
				}));
			}
		}

		#endregion selectAllCommand

		#region selectionClearCommand

		PropertyBindableCommand selectionClearCommand;

		public PropertyBindableCommand SelectionClearCommand
		{
			get
			{
				return selectionClearCommand ?? (selectionClearCommand = new PropertyBindableCommand(() =>
				{
					Manager.SelectionImpl.ClearSelection();
				}, () =>
				{
					return ShouldEnableForCommon;
				}));
			}
		}

		#endregion selectionClearCommand

		#region copyCommand
		PropertyBindableCommand copyCommand;

		public PropertyBindableCommand CopyCommand
		{
			get
			{
				return copyCommand ?? (copyCommand = new PropertyBindableCommand(() =>
				{
					Manager.Clipboard.Copy();
				}, () =>
				{
					return CanActivateMenuCopy();
				}));
			}
		}
		#endregion copyCommand

		#region deleteCommand

		PropertyBindableCommand deleteCommand;

		public PropertyBindableCommand DeleteCommand
		{
			get
			{
				return deleteCommand ?? (deleteCommand = new PropertyBindableCommand(() =>
				{
					using var history = new HistoryProhibitManager(Manager.HistoryManager);
					Manager.SCObjectImpl.Remove();

				}, () =>
				{
					return ShouldEnableForCommon;
				}));
			}
		}

		#endregion deleteCommand

		private bool CanActivateMenuCut()
		{
			return ShouldEnableForCommon;
		}

		private bool CanActivateMenuPaste()
		{
			// False when the manager or clipboard is missing, or when the clipboard is empty.
			return !(Manager?.Clipboard?.IsEmpty ?? true);
		}

		private bool CanActivateMenuCopy()
		{
			return ShouldEnableForCommon;
		}

		#region undoredo
		private void HistoryManager_Changed(object sender, HistoryChangedEventArgs e)
		{
			// Undo and redo availability depends on the history, so bound controls must re-query
			// it after each change.
			UndoCommand.RaiseCanExecuteChanged();
			RedoCommand.RaiseCanExecuteChanged();

			// Every history change, including an undo or redo, re-fits the view to the artboard.
			ZoomToArtboard();
		}

		#region UndoCommand

		PropertyBindableCommand undoCommand;

		public PropertyBindableCommand UndoCommand
		{
			get
			{
				return undoCommand ?? (undoCommand = new PropertyBindableCommand(() =>
				{
					Manager.HistoryManager.Undo();
				}, () =>
				{
					var canUndo = Manager?.HistoryManager?.CanUndo;
					return canUndo ?? false;
				}));
			}
		}

		#endregion UndoCommand

		#region RedoCommand

		PropertyBindableCommand redoCommand;

		public PropertyBindableCommand RedoCommand
		{
			get
			{
				return redoCommand ?? (redoCommand = new PropertyBindableCommand(() =>
				{
					Manager.HistoryManager.Redo();
				}, () =>
				{
					var canRedo = Manager?.HistoryManager?.CanRedo;
					return canRedo ?? false;
				}));
			}
		}

		#endregion RedoCommand

		#endregion

		/// <summary>
		/// Add Sticker to Canvas
		/// </summary>
		/// <param name="sticker">Sticker.</param>
		public void AddSticker(StickerTemplateDisplayObject sticker)
		{
			// Build Modified View For Canvas
			ManagerImplementer.AddImageElement(Manager,
											   sticker.OutputData,
											   DEFAULT_POSITION_PIXEL,
											   DEFAULT_POSITION_PIXEL,
											   sticker.ImageWidth / 4d,
											   sticker.ImageHeight / 4d,
											   UnitConverter.Unit.Centimeter);
		}

		CanvasAreaType pageSize;

		public CanvasAreaType PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				// Only a real change applies a new canvas type and re-zooms.
				if (pageSize != value)
				{
					pageSize = value;
					// Change Artwork Template
					var canvasMatType = CanvasAreaSizeManager.Instance.ConvertToCanvasMatType(pageSize, Models.CanvasAreaDirection.Portrait);
					CanvasSettingManager.Instance.SetCanvasType(Manager, canvasMatType);
					ZoomToArtboard();
				}
			}
		}
		/// <summary>
		/// Common Zoom
		/// </summary>
		private void ZoomToArtboard()
		{
			// Uses the mat size of the current canvas type divided by 40, in millimetres, which
			// matches how AddMatToManager registers the mats.
			DoubleSize bgSize = Manager.CanvasManager.CanvasBack.GetMatSize(Manager.CanvasManager.Type);

			CanvasSettingManager.Instance.CalcScaleForArtboard(Manager,
																bgSize.W / DEFAULT_POSITION_PIXEL,
																bgSize.H / DEFAULT_POSITION_PIXEL,
																UnitConverter.Unit.Milimeter);
		}
	}
}
