/*
 * Supplies the macOS shapes and mouse wiring for three kinds of free-form editing elements: point
 * handles, the add-point marker and the outline line. Each wraps an SCUIElements shape, exposed
 * through NativeShape for drawing and hit testing, while the base classes hold the form, the
 * figure and the event logic. Point and line elements turn incoming SCMouseEventArgs into
 * element-specific args via CreateArgs and store the base handler's answer in e.Handled. Cursor
 * changes go through the owning UIFreeFormElementFrame.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の管理用点オブジェクトの親クラスです。
    /// </summary>
    public abstract class UIFreeFormElementPoint : UIBaseFreeFormElementPoint, IUISelectionElementHavingMouseEvent, INativeShapeOwner
    {
        /// <summary>
        /// Hides the base Path with an SCUIElements Shape; NativeShape returns this same object.
        /// </summary>
        public new Shape Path { get; private set; }
        public object NativeShape
        {
            get
            {
                return Path;
            }
        }

        public override bool IsVisible { set {
                Path.Visible = value;
            }
        }

        /// <summary>
        /// Selection is not stored separately. A handle counts as selected exactly when its stroke
        /// colour equals SelectedColor.PATH_STROKE, which Selected sets and NotSelected replaces.
        /// </summary>
        public override bool IsSelected { get { return Path.StrokeColor == SelectedColor.PATH_STROKE; } }

        private UIFreeFormElementFrame frame;


        #region マウスイベント ------------------------------------------------

        /// <summary>
        /// A left press goes to the base handler with point-specific args, and its return value
        /// decides whether the event counts as handled.
        /// </summary>
        public void MouseDown(SCMouseEventArgs e)
        {
            e.Handled = OnMouseDown(this, CreateArgs(e));
        }

        public void MouseUp(SCMouseEventArgs e)
        {
            // nop
        }

        /// <summary>
        /// Right press and release use the separate right-button handlers, unlike the line element,
        /// which routes a right press to OnMouseDown.
        /// </summary>
        public void RightMouseDown(SCMouseEventArgs e)
        {
            e.Handled = OnMouseRightButtonDown(this, CreateArgs(e));
        }

        public void RightMouseUp(SCMouseEventArgs e)
        {
            e.Handled = OnMouseRightButtonUp(this, CreateArgs(e));
        }

        public void MouseDragged(SCMouseEventArgs e)
        {
            // nop
        }

        public void MouseEnter(SCMouseEventArgs e)
        {
            e.Handled = OnMouseEnter();
        }

        public void MouseLeave(SCMouseEventArgs e)
        {
            e.Handled = OnMouseLeave();
        }

        /// <summary>
        /// Movement reuses OnMouseEnter, so hover handling runs again on every move, not only on
        /// entry.
        /// </summary>
        public void MouseMove(SCMouseEventArgs e)
        {
            e.Handled = OnMouseEnter();
        }

        /// <summary>
        /// The global flag is ignored here; the frame always receives the Ellipsis cursor.
        /// </summary>
        protected override void SetCursor(bool global)
        {
            frame.SetCursor(InputDevices.CursorTypes.Ellipsis);
        }

        protected override void ClearCursor()
        {
            frame.ResetCursor();
        }

        #endregion ------------------------------------------------------------


        /// <summary>
        /// Handles are shown as soon as they are built; subclasses then size the shape and apply
        /// the unselected colours.
        /// </summary>
        protected UIFreeFormElementPoint(Shape path, UIFreeFormElementFrame frame, IFreeForm form, PathSegmentCollection figure) : base(frame, form, figure)
        {
            this.frame = frame;
            Path = path;

            Path.Visible = true;

        }

        protected void Selected()
        {
            Path.StrokeColor = SelectedColor.PATH_STROKE;
            Path.FillColor = SelectedColor.FILL_STROKE;
        }
        protected void NotSelected()
        {
            Path.StrokeColor = PathStroke;
            Path.FillColor = FillStroke;
        }

        /// <summary>
        /// Builds point args for this form and element, then lets MouseDevice copy the pointer
        /// state from e using the form's manager.
        /// </summary>
        private SCElementPointMouseEventArgs CreateArgs(SCMouseEventArgs e)
        {
            SCElementPointMouseEventArgs args = new SCElementPointMouseEventArgs(FreeForm, this);
            InputDevices.MouseDevice.SetMouseArgsProperties(FreeForm.Manager, args, e);
            return args;
        }

        public override void SetSelected(bool isSelected)
        {
            // Under an ImageTraceManager the colours are left as they are, so IsSelected keeps
            // reporting the previous state.
            if (FreeForm.Manager is ImageTraceManager) return;

            if (isSelected)
            {
                Selected();
            }
            else
            {
                NotSelected();
            }
        }
    }

    /// <summary>
    /// 自由形状の管理用追加ボタンオブジェクトです。
    /// </summary>
    public class UIFreeFormElementAddPoint : UIBaseFreeFormElementAddPoint, INativeShapeOwner
    {
        /// <summary>
        /// Held as the concrete SelectionCanvasContainer, cast from the interface, because each
        /// visibility or centre change asks it to Draw.
        /// </summary>
        private Canvas.SelectionCanvasContainer Canvas;

        public new Shape Path { get; private set; }
        public object NativeShape
        {
            get
            {
                return Path;
            }
        }

        /// <summary>
        /// Each change repaints the whole canvas at once instead of waiting for a later draw.
        /// </summary>
        public override bool IsVisible { set


            {
                Path.Visible = value;
                this.Canvas.Draw();
            }
        }

        /// <summary>
        /// Moves the marker by recentring the Ellipse created in the constructor, then repaints.
        /// </summary>
        public override DoublePoint Center { set


            {
                (Path as Ellipse).CenterPoint = value;
                this.Canvas.Draw();
            }
        }

        public UIFreeFormElementAddPoint(Canvas.ISelectionCanvasContainer canvas)
        {
            Canvas = canvas as Canvas.SelectionCanvasContainer;
            // Circle with a diameter of BorderWidth + BorderSize at the origin, hidden until
            // IsVisible is set. Center places it later.
            Path = new Ellipse(0, 0, BorderWidth + BorderSize, BorderWidth + BorderSize);
            Path.StrokeColor = PathStroke;
            Path.FillColor = FillStroke;
            Path.StrokeThickness = BorderWidth;
            Path.Visible = false;
        }
        
    }

    /// <summary>
    /// 自由形状の管理用線分オブジェクトです。
    /// </summary>
    public class UIFreeFormElementLines : UIBaseFreeFormElementLines, IUISelectionElementHavingMouseEvent, INativeShapeOwner
    {

        public new Shape Path
        {
            get;
            private set;
        }
        public object NativeShape
        {
            get
            {
                return Path;
            }
        }

        public override bool IsVisible
        {
            set
            {
                Path.Visible = value;
            }
        }

        private UIFreeFormElementFrame frame;

        public UIFreeFormElementLines(Shape path, UIFreeFormElementFrame frame, IFreeForm form) : base(frame, form)
        {
            this.frame = frame;
            Path = path;

            Path.Visible = true;
            Path.StrokeColor = PathStroke;
            // No fill together with HitStrokeOnly means only the stroked outline registers a hit
            // in ContainsPoint, not its interior.
            Path.FillColor = 0;
            Path.HitStrokeOnly = true;

            Path.StrokeThickness = BorderWidth;

            // StrokeThicknessExpand is taken from the base class value.
            Path.StrokeThicknessExpand = StrokeThicknessExpand;
            Path.StrokeMiterLimit = 1;

        }


        #region マウスイベント ------------------------------------------------

        public void MouseDown(SCMouseEventArgs e)
        {
            e.Handled = OnMouseDown(this, CreateArgs(e));
        }

        public void MouseUp(SCMouseEventArgs e)
        {
            // nop
        }

        /// <summary>
        /// A right press is routed to the same OnMouseDown as a left press.
        /// </summary>
        public void RightMouseDown(SCMouseEventArgs e)
        {
            e.Handled = OnMouseDown(this, CreateArgs(e));
        }

        public void RightMouseUp(SCMouseEventArgs e)
        {
            // nop
        }

        public void MouseDragged(SCMouseEventArgs e)
        {
            // nop
        }

        public void MouseEnter(SCMouseEventArgs e)
        {
            // Enter and move both pass line args to OnMouseEnter, which here receives the element
            // and args, unlike the point version.
            e.Handled = OnMouseEnter(this, CreateArgs(e));
        }

        public void MouseLeave(SCMouseEventArgs e)
        {
            e.Handled = OnMouseLeave();
        }

        public void MouseMove(SCMouseEventArgs e)
        {
            e.Handled = OnMouseEnter(this, CreateArgs(e));
        }

        /// <summary>
        /// With global set, the application-wide cursor becomes Ellipsis; the frame's own cursor
        /// becomes Pen either way.
        /// </summary>
        protected override void SetCursor(bool global)
        {
            if (global) Global.InputDevices.Mouse.Cursor = InputDevices.CursorTypes.Ellipsis;
            frame.SetCursor(InputDevices.CursorTypes.Pen);
        }

        protected override void ClearCursor()
        {
            frame.ResetCursor();
        }
        #endregion ------------------------------------------------------------

        #region その他 --------------------------------------------------------

        /// <summary>
        /// Line args are built from the form alone, then filled with pointer state in the same way
        /// as the point args.
        /// </summary>
        private SCElementLineMouseEventArgs CreateArgs(SCMouseEventArgs e)
        {
            SCElementLineMouseEventArgs args = new SCElementLineMouseEventArgs(FreeForm);
            InputDevices.MouseDevice.SetMouseArgsProperties(FreeForm.Manager, args, e);
            return args;
        }

        #endregion ------------------------------------------------------------

        /// <summary>
        /// Receives the geometry computed by the base class and hands it to the shape for drawing
        /// and hit testing.
        /// </summary>
        protected override void InnerUpdate(PathGeometry geometry)
        {
            Path.SetGeometryData(geometry);
        }
    }
}
