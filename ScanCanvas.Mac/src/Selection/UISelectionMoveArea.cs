/*
 * Base for selection elements that move the object. It forwards mouse input to the base handlers,
 * wraps each event in args filled through the object's manager, and records whether the event was
 * handled.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
	public abstract class UISelectionMoveArea : UIBaseSelectionMoveArea, IUISelectionPointHavingMouseEvent, IUISelectionElementHavingMouseEvent
	{
		/// <summary>
		/// Left unset here. Each subclass assigns its concrete shape in its constructor, before
		/// NativeShape or IsVisible are used.
		/// </summary>
		protected Shape shape;
		UISelectionFrame frame;

		public override object NativeShape
		{
			get
			{
				return shape;
			}
		}

		public override bool IsVisible
		{
			get
			{
				return this.shape.Visible;
			}
			set
			{
				shape.Visible = value;
			}
		}

		protected UISelectionMoveArea(UISelectionFrame selectionFrame, IScanCanvasObject scobject)
			: base(scobject)
		{
			frame = selectionFrame;
		}

		public void MouseDown(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseDown(this, CreateArgs(e));
		}

		public void MouseUp(SCMouseEventArgs e)
		{
		}

		public void RightMouseDown(SCMouseEventArgs e)
		{
		    e.Handled = this.OnMouseRightButtonDown(this, CreateArgs(e));
		}

		public void RightMouseUp(SCMouseEventArgs e)
		{
		    e.Handled = this.OnMouseRightButtonUp(this, CreateArgs(e));
		}

		public void MouseEnter(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseEnter ();
		}

		public void MouseLeave(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseLeave ();
		}

		/// <summary>
		/// Hovering only shows the move cursor on this canvas and leaves Handled untouched. MouseUp
		/// and MouseDragged do nothing here.
		/// </summary>
		public void MouseMove(SCMouseEventArgs e)
		{
		    SetCursor (false);
		}

		public void MouseDragged(SCMouseEventArgs e)
		{
		}

		protected override void SetCursor(bool global)
		{
			this.frame.SetCursor(CursorTypes.SearchingObject, global);
		}

		protected override void ClearCursor()
		{
			this.frame.ResetCursor();
		}

		SCSelectionFrameMoveAreaMouseEventArgs CreateArgs(SCMouseEventArgs e)
		{
			// Args carry the selected object, and the raw mouse state is copied in, so the base
			// handlers get both together.
			var args = new SCSelectionFrameMoveAreaMouseEventArgs(this.SCObject);
		    MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, e);
		    return args;
		}
	}
}
