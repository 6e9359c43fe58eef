using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using ScanCanvas.Selection;

namespace ScanCanvas.SCUIElements
{
    /// <summary>
    /// WPFの要素で描く図形の基底です。The element is a child of the figure canvas and takes its own
    /// mouse events; they are raised as the figure's events after the lock and ignore checks.
    /// </summary>
    public abstract class SCUIElement : BaseFreeFormElement
    {
        /// <summary>
        /// 描画するWPFの要素
        /// </summary>
        protected FrameworkElement mShape;

        /// <summary>
        /// 塗りがないか
        /// </summary>
        protected bool transparency;

        private long mStrokeColor;
        private double mStrokeMiterLimit;

        protected SCUIElement(IManager manager, FrameworkElement shape) : base(manager)
        {
            mShape = shape;
            Transparency = false;
            StrokeMiterLimit = 4.0;
            Locked = false;
            mShape.MouseLeftButtonDown += OnShapeMouseLeftButtonDown;
            mShape.MouseLeftButtonUp += OnShapeMouseLeftButtonUp;
            mShape.MouseRightButtonDown += OnShapeMouseRightButtonDown;
            mShape.MouseRightButtonUp += OnShapeMouseRightButtonUp;
            mShape.MouseMove += OnShapeMouseMove;
            mShape.MouseEnter += OnShapeMouseEnter;
            mShape.MouseLeave += OnShapeMouseLeave;
        }

        /// <summary>
        /// 図形の種類
        /// </summary>
        public override FigureType Type => this is ImageElement ? FigureType.Image : FigureType.Path;

        /// <summary>
        /// 幅。The element's own width.
        /// </summary>
        public override double Width
        {
            get => mShape.Width;
            set => mShape.Width = value;
        }

        /// <summary>
        /// 高さ。The element's own height.
        /// </summary>
        public override double Height
        {
            get => mShape.Height;
            set => mShape.Height = value;
        }

        /// <summary>
        /// 角度
        /// </summary>
        public override double Angle { get; set; }

        /// <summary>
        /// 重なり順。The panel z-index of the element; FigureZIndexSetter numbers the figures.
        /// </summary>
        public override int ZIndex
        {
            get => Panel.GetZIndex(mShape);
            set => Manager.UIContext.Invoke(() => Panel.SetZIndex(mShape, value));
        }

        /// <summary>
        /// 表示するか。A hidden figure keeps its place and takes no clicks.
        /// </summary>
        public override bool Visible
        {
            get => mShape.Visibility == Visibility.Visible;
            set => Manager.UIContext.Invoke(() => mShape.Visibility = value ? Visibility.Visible : Visibility.Hidden);
        }

        /// <summary>
        /// 塗りがないか
        /// </summary>
        public override bool Transparency
        {
            get => transparency;
            set => transparency = value;
        }

        /// <summary>
        /// 線の色。Kept only; a drawn figure overrides it.
        /// </summary>
        public override long StrokeColor
        {
            get => mStrokeColor;
            set => mStrokeColor = value;
        }

        /// <summary>
        /// 線の角の制限。Kept only; a drawn figure overrides it.
        /// </summary>
        public override double StrokeMiterLimit
        {
            get => mStrokeMiterLimit;
            set => mStrokeMiterLimit = value;
        }

        /// <summary>
        /// 図形の上のカーソル。A locked figure shows the arrow.
        /// </summary>
        public override CursorTypes Cursor => GetCursorType() ?? CursorTypes.Arrow;

        /// <summary>
        /// 形状。The base list, named as the subclasses set it.
        /// </summary>
        protected PathSegmentCollections figures
        {
            get => Figures;
            set => Figures = value;
        }

        /// <summary>
        /// ミシン目の形状
        /// </summary>
        protected PathSegmentCollections perforatingGeometry => Perforating;

        #region Event
        public override event SCMouseEventHandler MouseLeftButtonDown;
        public override event SCMouseEventHandler MouseLeftButtonUp;
        public override event SCMouseEventHandler MouseRightButtonDown;
        public override event SCMouseEventHandler MouseRightButtonUp;
        public override event SCMouseEventHandler MouseMove;
        public override event SCMouseEventHandler MouseEnter;
        public override event SCMouseEventHandler MouseLeave;
        public override event SCMouseEventHandler MouseDoubleClick;

        /// <summary>
        /// Not raised on WPF; the cursor is assigned to the element itself.
        /// </summary>
        public override event SCQueryCursorEventHandler SCQueryCursor
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Not raised; keys go to the canvas, not to figures.
        /// </summary>
        public override event SCKeyEventHandler KeyDown
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Not raised; keys go to the canvas, not to figures.
        /// </summary>
        public override event SCKeyEventHandler KeyUp
        {
            add { }
            remove { }
        }
        #endregion

        /// <summary>
        /// WPFの要素を取得します。
        /// </summary>
        public override T GetNativeShape<T>()
        {
            return mShape as T;
        }

        /// <summary>
        /// 左ボタン上げを図形のイベントとして送ります。
        /// </summary>
        public override void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e)
        {
            MouseLeftButtonUp?.Invoke(this, e);
        }

        /// <summary>
        /// Takes the element off its canvas; a second call does nothing.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            Manager.UIContext.Invoke(() => (mShape.Parent as Panel)?.Children.Remove(mShape));
        }

        /// <summary>
        /// WPF redraws an element whenever its data changes, so only the layout is brought up to
        /// date.
        /// </summary>
        public override void UpdateFigureView()
        {
            Manager.UIContext.Invoke(() => mShape.InvalidateVisual());
        }

        /// <summary>
        /// 形状を設定します。Elements that draw something other than a geometry ignore it.
        /// </summary>
        public override void SetGeometryData(Geometry.PathGeometry pathGeometry, Geometry.FillRule fillRule = Geometry.FillRule.EvenOdd)
        {
        }

        /// <summary>
        /// 選択できるか設定します。An element that cannot be selected takes no clicks.
        /// </summary>
        public override void SetSelectable(bool canSelect)
        {
            Manager.UIContext.Invoke(() => mShape.IsHitTestVisible = canSelect);
        }

        /// <summary>
        /// 座標が図形にかかるか。The WPF hit test of the element at canvas coordinates, so a figure that
        /// cannot be selected contains nothing.
        /// </summary>
        public override bool ContainsPoint(DoublePoint pos)
        {
            var canvas = Manager.CanvasManager.CanvasView.GetContainer<UIElement>();
            if (canvas == null || !mShape.IsDescendantOf(canvas))
            {
                return false;
            }
            var p = canvas.TranslatePoint(pos.ToWinPoint(), mShape);
            return mShape.InputHitTest(p) != null;
        }

        #region mouse
        private SCMouseEventArgs CreateArgs(MouseEventArgs e)
        {
            return InputDevices.MouseDevice.CreateMouseArgs(Manager, mShape, e);
        }

        /// <summary>
        /// The message goes out before the lock check, so a locked figure still announces the
        /// press. A second click of a double click is raised as MouseDoubleClick.
        /// </summary>
        private void OnShapeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IgnoreEvent)
            {
                return;
            }
            Manager.MessageCenter.Send(new SCObjectMessage_MouseLeftButtonDown());
            if (Locked)
            {
                return;
            }
            var args = CreateArgs(e);
            if (e.ClickCount == 2)
            {
                MouseDoubleClick?.Invoke(this, args);
            }
            else
            {
                MouseLeftButtonDown?.Invoke(this, args);
            }
            e.Handled = args.Handled;
        }

        /// <summary>
        /// Unlike the other buttons, a locked figure sends no message on release.
        /// </summary>
        private void OnShapeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IgnoreEvent || Locked)
            {
                return;
            }
            Manager.MessageCenter.Send(new SCObjectMessage_MouseLeftButtonUp());
            var args = CreateArgs(e);
            MouseLeftButtonUp?.Invoke(this, args);
            e.Handled = args.Handled;
        }

        private void OnShapeMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IgnoreEvent)
            {
                return;
            }
            Manager.MessageCenter.Send(new SCObjectMessage_MouseRightButtonDown());
            if (Locked)
            {
                return;
            }
            var args = CreateArgs(e);
            MouseRightButtonDown?.Invoke(this, args);
            e.Handled = args.Handled;
        }

        private void OnShapeMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IgnoreEvent)
            {
                return;
            }
            Manager.MessageCenter.Send(new SCObjectMessage_MouseRightButtonUp());
            if (Locked)
            {
                return;
            }
            var args = CreateArgs(e);
            MouseRightButtonUp?.Invoke(this, args);
            e.Handled = args.Handled;
        }

        private void OnShapeMouseMove(object sender, MouseEventArgs e)
        {
            if (IgnoreEvent)
            {
                return;
            }
            var args = CreateArgs(e);
            MouseMove?.Invoke(this, args);
            SetCursor();
            e.Handled = args.Handled;
        }

        private void OnShapeMouseEnter(object sender, MouseEventArgs e)
        {
            if (IgnoreEvent)
            {
                return;
            }
            SetCursor();
            MouseEnter?.Invoke(this, CreateArgs(e));
        }

        /// <summary>
        /// The cursor is reset even when events are ignored, so no stale cursor stays after
        /// leaving.
        /// </summary>
        private void OnShapeMouseLeave(object sender, MouseEventArgs e)
        {
            Global.UserCursor?.Unassign(mShape);
            if (IgnoreEvent)
            {
                return;
            }
            MouseLeave?.Invoke(this, CreateArgs(e));
        }

        /// <summary>
        /// The arrow while events are ignored or a selection frame handle is under the mouse,
        /// none for a locked figure (the cursor stays), otherwise the hand.
        /// </summary>
        private CursorTypes? GetCursorType()
        {
            if (IgnoreEvent || Manager.SelectionManager.FrameOn != SelectingFrameOn.None)
            {
                return CursorTypes.Arrow;
            }
            if (Locked)
            {
                return null;
            }
            return CursorTypes.Hand;
        }

        private void SetCursor()
        {
            var cursorType = GetCursorType();
            if (cursorType != null)
            {
                Global.UserCursor?.Assign(cursorType.Value, mShape);
            }
        }
        #endregion
    }
}
