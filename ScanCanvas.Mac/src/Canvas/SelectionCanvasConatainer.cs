/*
 * Manages the selection layer of the canvas on macOS. It creates the rubber-band rectangle, picks
 * a selector for the active tool when a drag starts, and routes mouse events to selection frames
 * and their handle points. Init must run first, because it resolves the main view and the
 * selection view that selecting, drawing and showing or hiding depend on. The hovered frame and
 * point are kept in currentSelectionAndPoint so that enter and leave notifications fire once per
 * change. Move and down events are acted on only while the select tool is current and the event is
 * not already handled.
 */
using ScanCanvas;
using ScanCanvas.Tool;
using ScanCanvas.Selection;
using ScanCanvas.Global;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    public class SelectionCanvasConatainer :CanvasContainer ,ISelectionCanvasContainer
    {
        /// <summary>
        /// Rubber-band rectangle created in Init and handed to every selector; the two color
        /// properties write to it.
        /// </summary>
        private Rectangle mSelectingRect;
        private SCLMainView mCanvasView;
        private SCLSelectionView mSelectionCanvas;
        private ISelectorForTool mSelection;
        /// <summary>
        /// Frame and handle point the pointer is currently over, or null; each new hit is compared
        /// with it to decide when to send leave and enter.
        /// </summary>
        private UISelectionFrameAndPoint currentSelectionAndPoint;

		public bool IsVisible { get { return !this.mCanvasView.Hidden; } }
		public bool EnableSelection { get; set; } = true;

        /// <summary>
        /// コンストラクタ
		/// </summary>
		/// <param name="canvas"></param>
		public SelectionCanvasConatainer(AppKit.NSView canvas) :base(canvas) { }
        public SelectionCanvasConatainer() { }

        /// <summary>
        /// The setter ignores writes made before Init has created the rectangle.
        /// </summary>
        public long SelectingBorderColor {
            set
            {
                if (this.mSelectingRect != null)
                {
                    this.mSelectingRect.StrokeColor = value;
                }
            }
            get { return this.mSelectingRect.StrokeColor; }
        }

        public long SelectingAreaColor {
            set
            {
                if (this.mSelectingRect != null)
                {
                    this.mSelectingRect.FillColor = value;
                }
            }
            get { return this.mSelectingRect.FillColor; }
        }

        public IResizeToolTip ResizeToolTip { get; private set; }

        public void Add(IUISelectionFrame frame)
        {
            this.mSelectionCanvas.AddSelectionFrame(frame);
        }

        public void EndSelecting(SCMouseEventArgs e)
        {
            this.SetSelector(false);
        }

        /// <summary>
        /// Resolves both views through the owner's canvas manager; either stays null if its view is
        /// not wrapped as expected, and StartSelecting then does nothing.
        /// </summary>
        public void Init()
        {
            this.mCanvasView = (this.Owner.Owner.CanvasManager.CanvasView as PanelWrapper)?.Container as SCLMainView;
            this.mSelectionCanvas = (this.Owner.Owner.CanvasManager.CanvasSelect as PanelWrapper)?.Container as SCLSelectionView;
            this.mSelectingRect = new Rectangle
            {
                Width = 1,
                Height = 1,
                StrokeColor = 4285420007,
                FillColor = 1080971751L,
                StrokeThickness = 1,
                Visible = true,
            };

            this.ResizeToolTip = new ResizeToolTip(this);
        }

        public void Remove(IUISelectionFrame frame)
        {
            this.mSelectionCanvas.RemoveSelectionFrame(frame);
        }

        public void Add(IUIFreeFormElementFrame frame)
        {
            (this.Container as SCLSelectionView).AddElementFrame(frame);
        }

        public void Remove(IUIFreeFormElementFrame frame)
        {
            (this.Container as SCLSelectionView).RemoveElementFrame();
        }

        private bool IsSelectionStarted()
        {
            return (mSelection != null && mSelection.IsStart);
        }

        /// <summary>
        /// A start is ignored while a selection is already running, and before both views exist.
        /// </summary>
        public void StartSelecting(SCMouseEventArgs e)
        {
            if (this.mCanvasView == null || this.mSelectionCanvas == null || IsSelectionStarted())
                return;

            this.SetSelector(true);
        }



        /// <summary>
        /// With selecting true, ends any running selection and creates a new one: ZoomSelector for
        /// the zoom tool, ElementPointSelector while element editing is active, otherwise
        /// NormalSelector. With false, ends and drops the current selector. In both cases the
        /// current tool is given the result, which is null after a stop.
        /// </summary>
        private void SetSelector(bool selecting)
        {
			if (selecting) {
				if (IsSelectionStarted())
					this.mSelection.End();

				if (this.Owner.Owner.ToolManager.Current is ToolZoom) {
					this.mSelection = new ZoomSelector (this, this.mCanvasView, this.mSelectionCanvas, this.mSelectingRect);
				} else if (this.Owner.Owner.ElementManager.IsActive ()) {
					this.mSelection = new ElementPointSelector (this, this.mCanvasView, this.mSelectionCanvas, this.mSelectingRect, this.Owner.Owner.ElementManager.FreeForm);
				} else {
					this.mSelection = new NormalSelector (this, this.mCanvasView, this.mSelectionCanvas, this.mSelectingRect);
				}
			}else if (this.mSelection != null) {
				if (this.mSelection.IsStart) {
					this.mSelection.End ();
				}
				this.mSelection = null;
			}

            this.Owner.Owner.ToolManager.Current.AssignSelector(this.mSelection);
        }


        public void Draw()
        {
            this.mSelectionCanvas.NeedsDisplay = true;
        }

        private SCLSelectionView GetSelectionView()
        {
            return (this.Container as SCLSelectionView);
        }

        private UISelectionFrameAndPoint FindSelectionFrameContainingPoint(DoublePoint point)
        {
            return GetSelectionView().FindSelectionFrameContainingPoint(point);
        }

        /// <summary>
        /// Sends MouseLeave to the point last entered and forgets it; does nothing when no point is
        /// hovered.
        /// </summary>
        private void OnMouseLeaveSelectionFrame(SCMouseEventArgs args)
        {
            if (currentSelectionAndPoint != null)
            {
                currentSelectionAndPoint.Point.MouseLeave(args);
                currentSelectionAndPoint = null;
            }
        }

        private void OnMouseEnterSelectionFrame(UISelectionFrameAndPoint selectionFrameAndPoint, SCMouseEventArgs args)
        {
            if (selectionFrameAndPoint != null)
            {
                selectionFrameAndPoint.Point.MouseEnter(args);
            }
        }

        /// <summary>
        /// An event already handled elsewhere clears the hover state. Otherwise, under the select
        /// tool, a hit on a new frame point swaps the hover (leave old, enter new), forwards the
        /// move and marks the event handled so lower layers skip it; a miss clears the hover.
        /// </summary>
        public override void OnMouseMove(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                this.OnMouseLeaveSelectionFrame(args);
                return;
            }

            if (!(this.Owner.Owner.ToolManager.Current is ToolSelect))
                return;

            var selectionFrameAndPoint = GetSelectionView().FindSelectionFrameContainingPoint(args.SelectPosition);

            if (selectionFrameAndPoint != null)
            {
                if (!selectionFrameAndPoint.IsSameObject(currentSelectionAndPoint))
                {
                    this.OnMouseEnter(selectionFrameAndPoint, args);
                }
                selectionFrameAndPoint.MouseMove(args);
                args.Handled = true;
                base.OnMouseMove(sender, args);
            }
            else
            {
                if (this.currentSelectionAndPoint != null)
                {
                    this.OnMouseLeaveSelectionFrame(args);
                    this.currentSelectionAndPoint = null;
                }
            }
        }

        /// <summary>
        /// Same hover swap as OnMouseMove, without forwarding the move to the frame; when nothing
        /// is hit the base enter handler runs instead.
        /// </summary>
        public override void OnMouseEnter(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                this.OnMouseLeaveSelectionFrame(args);
                return;
            }

            var selectionFrameAndPoint = GetSelectionView().FindSelectionFrameContainingPoint(args.SelectPosition);

            if (selectionFrameAndPoint != null)
            {
                if (!selectionFrameAndPoint.IsSameObject(currentSelectionAndPoint))
                {
                    this.OnMouseEnter(selectionFrameAndPoint, args);
                }
                args.Handled = true;
                base.OnMouseMove(sender, args);
            }
            else
            {
                base.OnMouseEnter(sender, args);
            }
        }

        /// <summary>
        /// Leave must run before enter so the old point gets its leave before
        /// currentSelectionAndPoint is replaced.
        /// </summary>
        private void OnMouseEnter(UISelectionFrameAndPoint selectionFrameAndPoint, SCMouseEventArgs args)
        {
            this.OnMouseLeaveSelectionFrame(args);
            this.OnMouseEnterSelectionFrame(selectionFrameAndPoint, args);
            this.currentSelectionAndPoint = selectionFrameAndPoint;
        }

        public override void OnMouseLeave(object sender, SCMouseEventArgs args)
        {
            this.OnMouseLeaveSelectionFrame(args);
        }

        /// <summary>
        /// Only the select tool reacts: element edit mode hit-tests element frame points by root
        /// position, otherwise selection frame points are hit-tested by select position.
        /// </summary>
        public override void OnMouseDown(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                return;
            }

            if (!this.Owner.Owner.ToolManager.ToolIsSelect)
            {
                return;
            }

            if (this.Owner.Owner.ElementManager.IsActive())
            {
                this.OnMouseDownInElementEditMode(args);
            }
            else
            {
                this.OnMouseDownInSelectMode(args);
            }
        }

        /// <summary>
        /// The right button goes to RightMouseDown and any other button to MouseDown; the event is
        /// marked handled only on a hit.
        /// </summary>
        private void OnMouseDownInSelectMode(SCMouseEventArgs args)
        {
            var selectionFrameAndPoint = GetSelectionView().FindSelectionFrameContainingPoint(args.SelectPosition);

            if (selectionFrameAndPoint != null)
            {
                if (args.Button == InputDevices.MouseButton.Right)
                {
                    selectionFrameAndPoint.Point.RightMouseDown(args);
                }
                else
                {
                    selectionFrameAndPoint.Point.MouseDown(args);
                }

                args.Handled = true;
            }
        }

        private void OnMouseDownInElementEditMode(SCMouseEventArgs args)
        {
            var selectionFrameElementAndPoint = GetSelectionView().FindElementFramePointContainingPoint(args.RootPosition);

            if (selectionFrameElementAndPoint != null)
            {
                selectionFrameElementAndPoint.MouseLeftButtonDown(null, args);
                args.Handled = true;
            }
        }

        /// <summary>
        /// While a selector is dragging, the release belongs to it and frame points are not told.
        /// </summary>
        public override void OnMouseUp(object sender, SCMouseEventArgs args)
        {
            if (mSelection != null && mSelection.IsStart)
                return;

            var selectionFrameAndPoint = GetSelectionView().FindSelectionFrameContainingPoint(args.SelectPosition);

            if (selectionFrameAndPoint != null)
            {
                selectionFrameAndPoint.Point.MouseUp(args);
                return;
            }
        }

		/// <summary>
		/// Shows both views together; IsVisible reads only the main view.
		/// </summary>
		public void VisibleSelector()
		{
			this.mCanvasView.Hidden = false;
			this.mSelectionCanvas.Hidden = false;
		}

		public void HiddenSelector()
		{
			this.mCanvasView.Hidden = true;
			this.mSelectionCanvas.Hidden = true;
		}

		/// <summary>
		/// On a tool change the hover state is rebuilt by replaying e as a move under the select
		/// tool, and cleared under any other tool.
		/// </summary>
		internal override void OnToolModeChanged (SCMouseEventArgs e)
		{
			if (this.Owner.Owner.ToolManager.Current is ToolSelect)
				this.OnMouseMove (null, e);
			else
				this.OnMouseLeaveSelectionFrame (e);
		}
		internal void ResetCursor()
		{
			(this.Container as ICursorView).ResetCursor ();
		}

		/// <summary>
		/// Scales the origin from ViewSize by the owner's scale; for example, origin (10, 20) at
		/// scale 2 gives (20, 40).
		/// </summary>
		internal DoublePoint GetOrigin()
		{
			var point = ViewSize.GetOrigin (Owner);
			var scale = Owner.Scale;
			return new DoublePoint (point.X * scale, point.Y * scale);
		}
	}
}
