/*
 * Puts the WPF shapes of selection frames, free-form editing handles and a rubber-band selection
 * rectangle onto the container's panel, and takes them off again. Each add or remove runs
 * synchronously on the panel's dispatcher, so a caller on another thread waits until the children
 * collection has changed. Init captures the two panels and creates the rectangle, so it has to run
 * before the selector visibility methods and the rectangle color setters. RegisterMessageReception
 * links the container to selection-change messages so the mouse state is refreshed after frames
 * change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using Panel = System.Windows.Controls.Panel;

namespace ScanCanvas.Canvas
{
	public class SelectionCanvasContainer : CanvasContainer, ISelectionCanvasContainer
	{
		#region fields

		#endregion

		#region constructor

		public SelectionCanvasContainer(System.Windows.Controls.Canvas canvas) : base(canvas)
		{
		}

		public SelectionCanvasContainer()
		{
		}

		#endregion

		#region ISelectionCanvasObject

		/// <summary>
		/// Only UISelectionFrame instances are handled, and their elements are added in UIElements
		/// order.
		/// </summary>
		public void Add(IUISelectionFrame frame)
		{
			var uiFrame = frame as UISelectionFrame;

			Container.Dispatcher.Invoke(new Action(() =>
			{
				foreach (var element in uiFrame.UIElements)
				{
					Container.Children.Add(element);
				}
			}));
		}

		public void Remove(IUISelectionFrame frame)
		{
			var uiFrame = frame as UISelectionFrame;

			Container.Dispatcher.Invoke(new Action(() =>
			{
				foreach (var element in uiFrame.UIElements)
				{
					Container.Children.Remove(element);
				}
			}));
		}

		/// <summary>
		/// Control lines get ZIndex -3, separately added selected lines -2 and the outline -1, so
		/// among these the control lines sit lowest and the outline highest.
		/// </summary>
		public void Add(IUIFreeFormElementFrame frame)
		{
			var uiFrame = (UIFreeFormElementFrame)frame;

			Container.Dispatcher.Invoke(new Action(() =>
			{
				foreach (UIFreeFormBezierControlLine line in uiFrame.ControlLines)
				{
					Container.Children.Add(line.Path);
					line.ZIndex = -3;
				}
				foreach (UIFreeFormElementPoint point in uiFrame.Points)
				{
					Container.Children.Add(point.Path);
				}

				// The outline and the add-point handle go onto the canvas only when the owner's
				// owner is an ImageTraceManager; other owners get points and control lines only.
				if (Owner.Owner is ImageTraceManager)
				{
					//選択線
					var line = uiFrame.Line as UIFreeFormElementLines;
					//追加分岐点
					var addPoint = uiFrame.AddPoint as UIFreeFormElementAddPoint;

					Container.Children.Add(line.Path);
					Container.Children.Add(addPoint.Path);
					line.ZIndex = -1;
				}
			}));
		}

		public void Add(IUIFreeFormSelectedLine line)
		{
			var _line = line as UIFreeFormSelectedLine;
			Container.Dispatcher.Invoke(new Action(() =>
			{
				Container.Children.Add(_line.Path);
				_line.ZIndex = -2;
			}));
		}

		public void Remove(IUIFreeFormSelectedLine line)
		{
			Container.Dispatcher.Invoke(new Action(() =>
			{
				Container.Children.Remove((line as UIFreeFormSelectedLine).Path);
			}));
		}

		/// <summary>
		/// Removes every path the frame can own, including the lines hanging off each point, then
		/// empties the frame's lists. Clearing after Invoke works because Invoke waits for the
		/// removal to finish.
		/// </summary>
		public void Remove(IUIFreeFormElementFrame frame)
		{
			var uiFrame = frame as UIFreeFormElementFrame;
			Container.Dispatcher.Invoke(new Action(() =>
			{
				foreach (UIFreeFormElementPoint point in uiFrame.Points)
				{
					foreach (UIFreeFormBezierControlLine line in point.Lines)
					{
						Container.Children.Remove(line.Path);
					}
					Container.Children.Remove(point.Path);
				}
				foreach (UIFreeFormBezierControlLine line in uiFrame.ControlLines)
				{
					Container.Children.Remove(line.Path);
				}
				foreach (UIFreeFormSelectedLine path in uiFrame.SelectedLines.Items)
				{
					Container.Children.Remove(path.Path);
				}
				//選択線
				var elementLines = uiFrame.Line as UIFreeFormElementLines;
				Container.Children.Remove(elementLines.Path);

				//追加分岐点
				var addPoint = uiFrame.AddPoint as UIFreeFormElementAddPoint;
				Container.Children.Remove(addPoint.Path);
			}));

			uiFrame.Points.Clear();
			uiFrame.ControlLines.Clear();
			uiFrame.SelectedLines.Clear();
		}

		public IResizeToolTip ResizeToolTip { get; private set; }
		#endregion

		#region SelectingRect

		Shape mSelectingRect;
		/// <summary>
		/// Each read wraps the same shape in a new SelectingRect, so two reads give distinct
		/// wrappers over one shape.
		/// </summary>
		public ISelectingRect SelectingRect => new SelectingRect(mSelectingRect);

		public long SelectingBorderColor
		{
			get => GetColorFromBrush(mSelectingRect?.Stroke);
			set
			{
				if (mSelectingRect != null)
				{
					mSelectingRect.Stroke = Util.ToBrush(value);
				}
			}
		}

		public long SelectingAreaColor
		{
			get => GetColorFromBrush(mSelectingRect?.Fill);
			set
			{
				if (mSelectingRect != null)
				{
					mSelectingRect.Fill = Util.ToBrush(value);
				}
			}
		}

		/// <summary>
		/// Only a SolidColorBrush yields a color; a null brush, as the getters pass before Init, or
		/// any other brush type reads as 0.
		/// </summary>
		static long GetColorFromBrush(Brush brush)
		{
			if (brush is SolidColorBrush colorBrush)
			{
				return Util.FromWinColor(colorBrush.Color);
			}
			else
			{
				return 0;
			}
		}

		public bool EnableSelection { get; set; } = true;
		#endregion

		#region ISelectionCanvasContainer
		Panel mCanvasView;

		Panel mSelectionCanvas;
		/// <summary>
		/// Creates the selecting rectangle at 1 by 1 with its default stroke and fill, but does not
		/// add it to any panel.
		/// </summary>
		public void Init()
		{
			mCanvasView = ((IViewWrapper)Owner.CanvasView)?.GetContainer<System.Windows.Controls.Panel>();
			mSelectionCanvas = Container;
			mSelectingRect = new Rectangle()
			{
				Width = 1,
				Height = 1,
				Stroke = Util.ToBrush(0xff6e51e7),
				Fill = Util.ToBrush(0x406e51e7),
				StrokeThickness = 1,
				Visibility = Visibility.Visible
			};
			ResizeToolTip = new ResizeToolTip(this);

		}


		public void VisibleSelector()
		{
			mCanvasView.Visibility = Visibility.Visible;
			mSelectionCanvas.Visibility = Visibility.Visible;
		}

		public void HiddenSelector()
		{
			mCanvasView.Visibility = Visibility.Hidden;
			mSelectionCanvas.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Follows selection changes from now on; the manager's canvases must exist.
		/// </summary>
		public void RegisterMessageReception()
		{
			Owner.Owner.MessageCenter.AddReceiver(OnSelectionChanged,
				(int)Messages.SCMessageType.Selection_Changed,
				(int)Messages.SCMessageType.Selection_ChangedByLibray);
		}

		/// <summary>
		/// Frames appear and vanish under a still mouse, so the mouse-over state and the cursor are
		/// worked out again once the new frames are laid out.
		/// </summary>
		void OnSelectionChanged(Messages.SCMessageBase msg)
		{
			// BeginInvoke returns at once, so the message sender is not held up, and Input
			// priority lets pending render and loaded work on the dispatcher run first.
			Container.Dispatcher.BeginInvoke(new Action(System.Windows.Input.Mouse.Synchronize), System.Windows.Threading.DispatcherPriority.Input);
		}
		#endregion
	}

	class SelectingRect : ISelectingRect, INativeShapeOwner
	{
		System.Windows.Shapes.Shape shape;
		public object NativeShape => shape;

		public SelectingRect(System.Windows.Shapes.Shape shape)
		{
			this.shape = shape;
		}

		#region ISelectingRect
		public ScanCanvas.Structures.Rect Bounds
		{
			get
			{
				// Canvas.GetLeft and GetTop return NaN when the shape was never positioned. For
				// Left 10, Top 20 and a 30 by 40 shape the result is Rect(10, 20, 30, 40), using
				// the set Width and Height, not the rendered size.
				var left = System.Windows.Controls.Canvas.GetLeft(shape);
				var top = System.Windows.Controls.Canvas.GetTop(shape);
				return new ScanCanvas.Structures.Rect(left, top, shape.Width, shape.Height);
			}
		}
		public void SetSize(double width, double height)
		{
			shape.Width = width;
			shape.Height = height;
		}
		#endregion
	}
}
