/*
 * Runs drag-and-drop on the top canvas layer. BeginDrag records the start point and action and
 * turns the layer on, and each dragged event sends the action the new position and the step since
 * the last one. A mouse up, or a right or middle press, ends the drag. Ending tells the action
 * OnDragEnd, drops it and asks the selection view to redraw.
 */
using ScanCanvas.DragDrop;
using ScanCanvas.Global;
using ScanCanvas.Structures;
using ScanCanvas.Tool;
using ScanCanvas.Selection;
using AppKit;

namespace ScanCanvas.Canvas
{
    public class TopCanvasConatainer : CanvasContainer, ITopCanvasConatainer
    {
		public bool Dragging { get; private set;}
		public TopCanvasDragType DragType { get; private set; }

		IDragDropAction dragDropAction;
		bool cursorChanged;

		public bool ControlKeyWhenMouseDown { get; private set; }

		internal bool IsDragging { get; private set;}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="canvas"></param>
		public TopCanvasConatainer(NSView canvas) :base(canvas) { }
        public TopCanvasConatainer() { }

		/// <summary>
		/// The cursor switches to a crosshair only for free-form drags and only when the container
		/// is an SCLFlippedView; cursorChanged records this so that EndDrag restores the cursor.
		/// </summary>
		public void BeginDrag(double x, double y, IDragDropAction action, TopCanvasDragType type)
		{
			this.Dragging = true;
			this.DragType = type;

			this.dragDropAction = action;
			this.dragX = x;
			this.dragY = y;
			this.dragDropAction.OnDragBegin (this.dragX, this.dragY);
			SetCanvasTopEnabled (true);

			cursorChanged = false;

			if (action is FreeFormDragDropAction) {
				var view = this.Container as SCLFlippedView;
				if (view != null) {
					var cursor = InputDevices.MouseCursorUtils.CursorTypeToCursor (InputDevices.CursorTypes.Crosshair);
					view.SetCursor (cursor, null);
					cursorChanged = true;
				}
			}
		}

		public void EndDrag()
		{
			this.SetCursor (false);
			this.SetCanvasTopEnabled (false);
			this.Dragging = false;
			this.DragType = TopCanvasDragType.NONE;

			if (cursorChanged) {
				var view = this.Container as SCLFlippedView;
				if (view != null) {
					
					view.SetCursor (null, null);
				}
				cursorChanged = false;
			}
		}

		private void SetCursor(bool isBegin)
		{
		}

		/// <summary>
		/// The control key state is recorded on every press. A right or middle press during a drag
		/// cancels it and clears the selection.
		/// </summary>
		public override void OnMouseDown (object sender, SCMouseEventArgs args)
		{
			ControlKeyWhenMouseDown = Global.InputDevices.Keyboard.RawControl;

			if (IsDragging) {
				if (args.Button == InputDevices.MouseButton.Right || args.Button == InputDevices.MouseButton.Middle) {
					EndDrag ();
					Owner.Owner.SelectionManager.Clear ();
				}
			}
		}

		public override void OnMouseUp (object sender, SCMouseEventArgs args)
		{
			if (IsDragging) {
				EndDrag ();
				args.Handled = true;
			}
		}

		public override void OnMouseMove(object sender, SCMouseEventArgs args)
		{
		}

		public override void OnMouseEnter(object sender, SCMouseEventArgs args)
		{
		}

		public override void OnMouseLeave(object sender, SCMouseEventArgs args)
		{
		}

		/// <summary>
		/// Sends the new position and the step from the last event, then stores the new position as
		/// the last one; for example, last (10, 10) and now (13, 8) give a move of (3, -2).
		/// </summary>
		public override void OnMouseDragged(object sender, SCMouseEventArgs args)
		{
			if (!IsDragging) {
				return;
			}

			double mx = args.CanvasPosition.X;
			double my = args.CanvasPosition.Y;

			double lx = this.dragX;
			double ly = this.dragY;
			double moveX = mx - lx;
			double moveY = my - ly;

			this.dragDropAction.OnMouseMove(mx, my, moveX, moveY);

			this.dragX = mx;
			this.dragY = my;
			args.Handled = true;
		}

		private double dragX;
		private double dragY;

		/// <summary>
		/// IsDragging gates the mouse handlers. On disable the action is ended and set to null, so
		/// a second call does not end it again.
		/// </summary>
		private void SetCanvasTopEnabled(bool enable)
		{
			this.IsDragging = enable;
			if (!enable)
			{
				this.dragDropAction?.OnDragEnd();
				this.dragDropAction = null;
				(Owner.Owner.CanvasManager.CanvasSelect as SelectionCanvasConatainer).Container.NeedsDisplay = true;
			}
		}

		internal override void OnToolModeChanged (SCMouseEventArgs e)
		{
		}
    }
}
