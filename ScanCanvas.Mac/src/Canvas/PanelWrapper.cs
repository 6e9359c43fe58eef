/*
 * Wraps an NSView as a panel and lets callers work with shapes and input without touching AppKit
 * directly. Init must run before most members are used, because they read mContainer. It can also
 * subscribe to the view's frame changes and raise SizeChanged. Shape methods unwrap IShapeWrapper
 * to the native Shape and edit the Children list of the container as an SCLFlippedView. The
 * OnMouse methods are called from outside and forward each call to the matching event, using this
 * wrapper as the sender. ShapeWrapper exposes a native Shape and its Tag through IShapeWrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using AppKit;
using Foundation;
using ScanCanvas;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	public class PanelWrapper : IPanelWrapper, IViewWrapper, IShapeOperatorCanvas
	{

		#region Properties

		public virtual ICanvasManager Owner { get; set; }

		public DoublePoint ScreenPos { get; }

		/// <summary>
		/// Worked out on each read from the owner through ViewSize.GetOrigin, so it needs Owner to
		/// be set.
		/// </summary>
		public virtual DoublePoint Pos { get { return ViewSize.GetOrigin(Owner); } }

		public double X { get { return Pos.X; } }

		public double Y { get { return Pos.Y; } }

		public virtual double Width 
		{
			get { return mContainer.Frame.Width; }
			// Frame is a CGRect struct, so it is copied, changed and assigned back; setting the
			// width on the returned copy alone would not resize the view.
			set { var fld = mContainer.Frame; fld.Width = (nfloat)value; mContainer.Frame = fld; }
		}

		public virtual double Height
		{
			get { return mContainer.Frame.Height; }
			set { var fld = mContainer.Frame; fld.Height = (nfloat)value; mContainer.Frame = fld; }
		}

		private double mScale;

		public double Scale
		{
			get { return mScale; }
			// The value is stored even when the container cannot scale, and the view is always
			// redrawn afterwards.
			set 
			{
				mScale = value;
				if (mContainer is IScalableView )
				{
					((IScalableView)mContainer).Scale = value;
				}
				Update();
			}
		}

		public long Color { get; set; }

		public event SCSizeChangedHandler SizeChanged;
		public event SCMouseEventHandler MouseMove;
		public event SCMouseEventHandler MouseDoubleClick
		{
			add{}
			remove{}
		}

		public event SCMouseEventHandler MouseLeftButtonDown;
		public event SCMouseEventHandler MouseLeftButtonUp;
		public event SCMouseEventHandler MouseRightButtonDown;
		public event SCMouseEventHandler MouseRightButtonUp;
		public event SCMouseEventHandler MouseEnter;
		public event SCMouseEventHandler MouseLeave;
		#endregion

		#region Methods

		public NSView Container { get { return mContainer; } }
		public T GetContainer<T>() where T : class
		{
			return mContainer as T;
		}

		public PanelWrapper(NSView canvas)
		{
			Init(canvas);
		}

		public PanelWrapper()
		{
		}

		public bool IsEquals(object obj)
		{
			return mContainer == obj;
		}

		public virtual void Update()
		{
			mContainer.NeedsDisplay = true;
		}

		/// <summary>
		/// Does nothing if obj is not an NSView, and mContainer then stays unset. Frame-change
		/// observation is added only when NeedEvent returns true and the container is an
		/// SCLTrackingView.
		/// </summary>
		public void Init(object obj)
		{
			var canvas = obj as NSView;
			if (canvas == null) 
			{
				return;
			}
			mContainer = canvas;
			this.mScale = 1;

			if (NeedEvent() == true) 
			{
				if (!(mContainer is SCLTrackingView))
				{
					return;
				}
				NSView.Notifications.ObserveFrameChanged(mContainer as NSObject, delegate(object sender, NSNotificationEventArgs e) 
				{
					Canvas_SizeChagned(e);
				});
			}
		}

		/// <summary>
		/// Reports an old size of 0 by 0 and takes the new size from the bounds of the view that
		/// sent the notification.
		/// </summary>
		private void Canvas_SizeChagned(NSNotificationEventArgs handler)
		{
			var size = handler.Notification.Object as NSView;
			if (SizeChanged != null)
			{
				var e = new SCSizeChangedArgs(true, true, new DoubleSize(0, 0), new DoubleSize(size.Bounds.Width, size.Bounds.Height));
				SizeChanged(this, e);
			}
		}

		/// <summary>
		/// x and y are an absolute target for the top-left corner of the shape's bounds, turned
		/// into an offset for MoveBy. For example, bounds at (10, 20) with a target of (50, 60)
		/// give MoveBy(40, 40).
		/// </summary>
		public void MoveShape(object shape, double x, double y)
		{
			var Shape = shape;
			if (shape is IShapeWrapper)
			{
				Shape = ((INativeShapeOwner)shape).NativeShape;
			}

			if (Shape is ScanCanvas.SCUIElements.Shape)
			{
				// 最初は初期座標（０，０）に描くように処理。きもち背景から描きなおしてるのは、線がだんだん消えるから
				if (Container is SCLFlippedView)
				{
					((SCLFlippedView)Container).EraseBackground();
				}

				var bound = ((ScanCanvas.SCUIElements.Shape)Shape).Bounds;
				x -= bound.Left;
				y -= bound.Top;
				((ScanCanvas.SCUIElements.Shape)Shape).MoveBy(x, y);
				this.Update();
			}
		}

		/// <summary>
		/// Returns at once if the shape is already a child, so it is never added twice. A new shape
		/// goes into the list first and is then moved to (x, y). Any non-Shape argument throws.
		/// </summary>
		public void AddShape(object shape, double x, double y)
		{
			var Shape = shape;
			if (shape is IShapeWrapper)
			{
				Shape = ((INativeShapeOwner)shape).NativeShape;
			}

			if (Shape is ScanCanvas.SCUIElements.Shape)
			{
				var view = Container as SCLFlippedView;
				if (view.Children.IndexOf((ScanCanvas.SCUIElements.Shape)Shape) > -1)
				{
					return;
				}

				view.Children.Add((ScanCanvas.SCUIElements.Shape)Shape);
				MoveShape(Shape, x, y);
			}
			else
			{
				throw new ArgumentException("CanvasContainer.AddShape()の引数objがShapeクラスではありません。" + Shape.GetType());
			}
		}

		/// <summary>
		/// Moves the shape back to (0, 0) before removing it, so a later AddShape starts from that
		/// origin. Shapes that are not children are ignored.
		/// </summary>
		public void RemoveShape(object shape)
		{
			var Shape = shape;
			if (shape is IShapeWrapper)
			{
				Shape = ((INativeShapeOwner)shape).NativeShape;
			}

			if (Shape is ScanCanvas.SCUIElements.Shape)
			{
				var view = Container as SCLFlippedView;
				if (view.Children.IndexOf((ScanCanvas.SCUIElements.Shape)Shape) > -1)
				{
					this.MoveShape(Shape, 0, 0);
					view.Children.Remove((ScanCanvas.SCUIElements.Shape)Shape);
					this.Update();
				}
			}
		}

		public IEnumerable<IShapeWrapper> Shapes
		{
			get
			{
				// The projection is lazy, so every enumeration creates new ShapeWrapper objects
				// around the current children.
				return (Container as SCLFlippedView).Children.Select(elem => new ShapeWrapper(elem));
			}
		}


		/// <summary>
		/// Subclasses can override this to return false, and Init then skips frame-change
		/// observation.
		/// </summary>
		protected virtual bool NeedEvent()
		{
			return true;
		}

		/// <summary>
		/// relativeTo must also implement IViewWrapper, because the cast needs it to reach the
		/// target NSView.
		/// </summary>
		public DoublePoint ConvertPointTo(DoublePoint point, IPanelWrapper relativeTo)
		{
			return Container.ConvertPointToView(point.ToCGPoint(), ((IViewWrapper)relativeTo).GetContainer<NSView>()).ToDoublePoint();
		}

		public virtual void OnMouseEnter(object sender, SCMouseEventArgs args)
		{
			if (MouseEnter != null) MouseEnter(this, args);
		}

		public virtual void OnMouseLeave(object sender, SCMouseEventArgs args)
		{
			if (MouseLeave != null) MouseLeave(this, args);
		}


		public virtual void OnMouseMove(object sender, SCMouseEventArgs args)
		{
			if (MouseMove != null) MouseMove(this, args);
		}


		/// <summary>
		/// Only the left and right buttons raise events; any other button is ignored.
		/// </summary>
		public virtual void OnMouseDown(object sender, SCMouseEventArgs args)
		{
			switch (args.Button)
			{
				case InputDevices.MouseButton.Left :
					if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, args);
					break;

				case InputDevices.MouseButton.Right :
					if (MouseRightButtonDown != null) MouseRightButtonDown(this, args);
					break;
			}
		}


		public virtual void OnMouseUp(object sender, SCMouseEventArgs args)
		{
			switch (args.Button)
			{
				case InputDevices.MouseButton.Left :
					if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, args);
					break;

				case InputDevices.MouseButton.Right :
					if (MouseRightButtonUp != null) MouseRightButtonUp(this, args);
					break;
			}
		}


		public virtual void OnMouseDragged(object sender, SCMouseEventArgs args)
		{
		}

		public void Hide()
		{
			Container.Hidden = true; ;
		}

		public void Show()
		{
			Container.Hidden = false;
		}

		internal virtual void OnToolModeChanged(SCMouseEventArgs e)
		{
		}

		#endregion

		#region Field
		private NSView mContainer;
		#endregion

	}

	/// <summary>
	/// Gives read access to a native Shape and passes Tag reads and writes straight to it.
	/// </summary>
	internal class ShapeWrapper : IShapeWrapper, INativeShapeOwner
	{
		ScanCanvas.SCUIElements.Shape shape;

		public object NativeShape
		{
			get { return shape; }
		}

		public ShapeWrapper(ScanCanvas.SCUIElements.Shape shape)
		{
			this.shape = shape;
		}

		#region IShapeWrapper implementation

		public object Tag
		{
			get { return shape.Tag; }
			set { shape.Tag = value; }
		}

		#endregion
	}
}
