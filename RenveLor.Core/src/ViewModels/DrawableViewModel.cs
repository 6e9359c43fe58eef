/*
 * Abstract base for view models that own canvas Manager objects. The overload of AddNewManager
 * that takes a creator builds a Manager by type, adds it to ManagerList and resets the shared pen
 * defaults. The parameterless AddNewManager instead runs the external CreateManager func and then
 * the derived-class hooks in a fixed order; ViewLoadedCommand calls it only on its first
 * execution. Dispose disposes each manager in the list.
 */
using System;
using System.Collections.Generic;
using RenveLor.Resources.Controls;
using RenveLor.Resources.Strings;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using ScanCanvas;
using ScanCanvas.Figure;
using static ScanCanvas.Geometry.UnitConverter;
using ScanCanvas.Misc;

namespace RenveLor.Core.ViewModels
{
	public abstract class DrawableViewModel : MvxViewModel, IDisposable
	{
		public const int DEFAULT_LINE_THICKNESS = 35;
		public const int DEFAULT_TEXT_THICKNESS = 35;

		/// <summary>
		/// History limit passed to every Manager this view model builds.
		/// </summary>
		int historyMaxCount;

		protected List<Manager> managerList;
		public List<Manager> ManagerList => managerList;


		protected IMvxMessenger messenger;

		public event Action OnManagerInitialized;

		PropertyBindableCommand viewLoadedCommand;
		public PropertyBindableCommand ViewLoadedCommand
		{
			get
			{
				// The first execution builds a manager, then swaps the backing field for a
				// do-nothing command and raises a change so bindings pick up the replacement.
				// Later loaded events therefore do nothing.
				return viewLoadedCommand ?? (
					viewLoadedCommand = new PropertyBindableCommand(() =>
					{
						//「重复调用」 需注意！
						//在 Frame 控件中打开新的视图，会重复触发 ViewLoaded event。

						//生成 Manager.
						AddNewManager();

						//避免重复触发这个初始化过程。
						viewLoadedCommand = new PropertyBindableCommand(() =>
						{
							return;
						});
						RaisePropertyChanged(() => ViewLoadedCommand);
					}));
			}
		}

		/// <summary>
		/// 外部传入的 Manager 生成的 Func
		/// </summary>
		public Func<Manager> CreateManager { get; set; }

		public void AddNewManager()
		{
			// CreateManager must be set before this runs, since it is invoked without a null
			// check. The hooks below follow it in this order, and OnManagerInitialized fires last.
			CreateManager();

			SetMessageReceiver();

			RegisterTool();

			SetToolModeCursor();

			OnManagerInitialized?.Invoke();
		}

		protected virtual void SetMessageReceiver()
		{
		}

		protected virtual void RegisterTool()
		{
		}

		protected virtual void SetToolModeCursor()
		{
		}

		#region 共通command用
		//左側ペインにてCanvas以外のViewで利用するので、virtual化
		public Func<bool> CanActivateMenuGroup;
		public Func<bool> CanActivateMenuAttach;
		public Func<bool> CanExecuteGroup;
		public Func<bool> CanExecuteAttach;

		public virtual bool ExistSelectedObject()
		{
			return false;
		}

		#endregion

		public DrawableViewModel(int historyMaxCount)
		{
			// The messenger is resolved from the MvvmCross IoC container, so the container must be
			// set up before construction.
			messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

			managerList = new List<Manager>(); 
			this.historyMaxCount = historyMaxCount;
		}

		public Manager AddNewManager(ICanvasCreator canvasCreator, IDependencyInjectionService diService, UnitVec2 viewMargin, ManagerType managerType, double? scaleBase = null)
		{
			Manager newManager;

			if (managerType == ManagerType.Canvas)
			{
				// Canvas managers use scaleBase when it is given and 0.036 otherwise.
				if (!scaleBase.HasValue)
				{
					newManager = new Manager(CollectionOrder.Descendants, canvasCreator, diService, viewMargin, historyMaxCount, 0.036);
				}
				else
				{
					newManager = new Manager(CollectionOrder.Descendants, canvasCreator, diService, viewMargin, historyMaxCount, scaleBase.Value);
				}
			}
			else if (managerType == ManagerType.Mat)
			{
				// Mat managers ignore viewMargin and scaleBase and use a fixed margin of 6 by 12
				// millimetres.
				newManager = new MatManager(CollectionOrder.Descendants, canvasCreator, diService, new UnitVec2(6, 12, Unit.Millimeter), historyMaxCount);
			}
			else
			{
				// Any other type, which here is ImageTrace, gets an ImageTraceManager without a
				// scale base.
				newManager = new ImageTraceManager(CollectionOrder.Descendants, canvasCreator, diService, viewMargin, historyMaxCount);
			}

			managerList.Add(newManager);

			//図形描画設定
			FreeFormCommonSetting.Instance.Pen.FillColor = ColorTranslator.FromHtml(Colors.DefaultShapeFillColor).ToArgb();
			FreeFormCommonSetting.Instance.Pen.StrokeColor = ColorTranslator.FromHtml(Colors.DefaultShapeLineColor).ToArgb();
			FreeFormCommonSetting.Instance.Pen.StrokeThickness = DEFAULT_LINE_THICKNESS;
			// 35 * 1.5 = 52.5, which the cast truncates to 52.
			FreeFormCommonSetting.Instance.Pen.PierceSize = (int)(DEFAULT_LINE_THICKNESS * 1.5);

			//文字描画設定
			TextCommonSetting.Instance.Pen.FillColor = ColorTranslator.FromHtml(Colors.DefaultTextFillColor).ToArgb();
			TextCommonSetting.Instance.Pen.StrokeColor = ColorTranslator.FromHtml(Colors.DefaultTextLineColor).ToArgb();
			TextCommonSetting.Instance.Pen.StrokeThickness = DEFAULT_TEXT_THICKNESS;

			// Runs after the manager is in the list and the pens are set.
			InitializeArrangeImpl();

			return newManager;
		}

		protected virtual void InitializeArrangeImpl()
		{
		}

		public virtual void Dispose()
		{
			foreach (var manager in managerList)
			{
				// Null entries are skipped, and the list itself is not cleared.
				manager?.Dispose();
			}
		}

		public enum ManagerType
		{
			Canvas,
			Mat,
			ImageTrace,
		}
	}
}
