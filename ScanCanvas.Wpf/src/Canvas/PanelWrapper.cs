/*
 * Adapts a WPF Panel into the canvas abstraction. It exposes background colour, scale, size and
 * position, adds, moves and removes shapes, and turns the panel's mouse events into SC mouse
 * events for subscribers. Container is set only by Init: the Panel constructor calls it, but the
 * parameterless constructor leaves Container null until Init runs. Shape wrappers are unwrapped to
 * their native UIElement before any shape operation. Pressed flags pair each button-down with one
 * button-up, and CheckMouseState synthesizes a pending button-up when the pointer enters or leaves
 * or capture is lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ScanCanvas;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Ink;
using ScanCanvas.Structures;
using ScanCanvas.Tool;
using Point = System.Windows.Point;
namespace ScanCanvas.Canvas
{
    /// <summary>
    /// キャンバスとして機能するパネルのwrapper
    /// </summary>
    public class PanelWrapper : IPanelWrapper, IShapeOperatorCanvas
    {
        /// <summary>
        /// オーナー
        /// </summary>
        public ICanvasManager Owner { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public long Color
        {
            get
            {
                // Only a SolidColorBrush background can be read back; any other brush, or none,
                // gives the fallback below.
                SolidColorBrush brush = Container.Background as SolidColorBrush;
                if (brush != null) return Util.FromWinColor(brush.Color);
                // Fallback value is 0xFF000000: only the top byte of the low 32 bits is set.
                return (long)0xff << 24;
            }
            set
            {
                Container.Background = Util.ToBrush(value);
                // The subclass hook runs after the brush has been replaced.
                ColorChanged();
            }
        }

        /// <summary>
        /// 相対座標
        /// </summary>
        public DoublePoint ScreenPos
        {
            get
            {
                // 親パネルが設定されていないなら
                if (Container.Parent as UIElement == null) return new DoublePoint();

                // スクリーン座標取得
                try
                {
                    var mousePos = new Point();
                    // Both origins are mapped to screen coordinates, and their difference is the
                    // container's offset inside its parent. If the container is at screen
                    // (300,200) and the parent at (250,150), the result is (50,50).
                    var thisToScreen = Container.PointToScreen(mousePos);
                    var parentPosScreen = (Container.Parent as UIElement).PointToScreen(mousePos);
                    double x = thisToScreen.X - parentPosScreen.X;
                    double y = thisToScreen.Y - parentPosScreen.Y;
                    return new DoublePoint(x, y);
                }
                catch (InvalidOperationException)
                {
                    // TabControlのChangedハンドラ内で親と関連づいていない状態で座標取得しようとすると例外が出る
                    // その場合は親との相対座標を取得し、それも失敗したら0を返す
                    try
                    {
                        // The first fallback maps the origin straight into the parent's space,
                        // which does not go through the screen.
                        return Container.TranslatePoint(new Point(), Container.Parent as UIElement).ToDoublePoint();
                    }
                    catch (InvalidOperationException)
                    {
                        return new DoublePoint();
                    }
                }
            }
        }

        /// <summary>
        /// 相対座標
        /// </summary>
        public DoublePoint Pos
        {
            get
            {
                // Returns (0,0) when the owner has no CanvasSpacer, even though the calculation
                // below reads CanvasRoot.
                if (Owner.CanvasSpacer == null) return new DoublePoint(0, 0);
                // 背景キャンバスの物理ピクセルサイズ
                double wcav_w = Owner.CanvasRoot.Width / Scale;
                double wcav_h = Owner.CanvasRoot.Height / Scale;

                // キャンバス中心：配置は物理ピクセルで
                return new DoublePoint((wcav_w - Width) / 2, (wcav_h - Height) / 2);
            }
        }

        /// <summary>
        /// X座標
        /// </summary>
        public double X { get { return Pos.X; } }

        /// <summary>
        /// Y座標
        /// </summary>
        public double Y { get { return Pos.Y; } }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width
        {
            // Reading gives the laid-out size, but writing sets the requested size, so a value
            // read right after a set can still be the old size until layout runs.
            get { return Container.ActualWidth; }
            set { Container.Width = value; }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get { return Container.ActualHeight; }
            set { Container.Height = value; }
        }

        /// <summary>
        /// Set to 1 in Init, so it stays 0 on an instance built without a panel until Init is
        /// called.
        /// </summary>
        private double mScale;
        /// <summary>
        /// スケール
        /// </summary>
        public double Scale
        {
            get { return mScale; }
            set
            {
                mScale = value;
                // Each set replaces the LayoutTransform with a uniform scale and forces a
                // synchronous layout pass. The ScaleChanged hook therefore sees ActualWidth and
                // ActualHeight already updated.
                Container.LayoutTransform = new ScaleTransform(mScale, mScale);
                Update();
                ScaleChanged();
            }
        }

        /// <summary>
        /// サイズ変更イベント
        /// </summary>
        public event SCSizeChangedHandler SizeChanged;
        /// <summary>
        /// マウス移動イベント
        /// </summary>
        public event SCMouseEventHandler MouseMove;
        /// <summary>
        /// マウスダブルクリックイベント
        /// </summary>
        public event SCMouseEventHandler MouseDoubleClick;
        /// <summary>
        /// マウス左ボタン下げイベント
        /// </summary>
        public event SCMouseEventHandler MouseLeftButtonDown;
        /// <summary>
        /// マウス左ボタン上げイベント
        /// </summary>
        public event SCMouseEventHandler MouseLeftButtonUp;
        /// <summary>
        /// マウス右ボタン下げイベント
        /// </summary>
        public event SCMouseEventHandler MouseRightButtonDown;
        /// <summary>
        /// マウス右ボタン上げイベント
        /// </summary>
        public event SCMouseEventHandler MouseRightButtonUp;
        /// <summary>
        /// マウスキャンバス入るイベント
        /// </summary>
        public event SCMouseEventHandler MouseEnter;
        /// <summary>
        /// マウスキャンバス出るイベント
        /// </summary>
        public event SCMouseEventHandler MouseLeave;

        /// <summary>
        /// Each flag is set when a button-down is forwarded and cleared when the matching button-up
        /// is forwarded. While the flag is set, further downs are ignored; while it is clear, ups
        /// are ignored.
        /// </summary>
        bool MouseLeftButtonPressed;
        bool MouseRightButtonPressed;

        /// <summary>
        /// InkCanvasFreeやその派生で使用
        /// MouseLeftButtonUpを上書きしてるので自作で用意
        /// </summary>
        public event SCMouseEventHandler InkCanvasMouseLeftButtonUp;

        /// <summary>
        /// 実コンテナ
        /// </summary>
        public Panel Container { get; private set; }

        /// <summary>
        /// 実ビュー取得
        /// </summary>
        public T GetContainer<T>() where T : class { return Container as T; }

        public PanelWrapper(Panel canvas)
        {
            // Init does the work, so both construction paths share one setup.
            Init(canvas);
        }

        public PanelWrapper()
        {
        }

        /// <summary>
        /// 依存プロパティのイベントが必要かどうか
        /// </summary>
        /// <returns>必要ならtrue</returns>
        protected virtual bool NeedEvent()
        {
            return true;
        }

        public virtual void Init(object obj)
        {
            // A non-Panel argument is ignored silently and leaves the wrapper uninitialised.
            Panel panel = obj as Panel;
            if (panel == null) return;
            Container = panel;
            mScale = 1;
            // Subclasses can override NeedEvent to return false and skip every subscription below,
            // which also disables the SC mouse and size events.
            if (NeedEvent())
            {
                // 画面サイズ変更イベント
                Container.SizeChanged += new SizeChangedEventHandler(Canvas_SizeChanged);
                // マウスイベント
                Container.MouseMove += new MouseEventHandler(Canvas_MouseMove);
                Container.MouseLeftButtonDown += new MouseButtonEventHandler(Canvas_MouseLeftButtonDown);
                Container.MouseLeftButtonUp += new MouseButtonEventHandler(Canvas_MouseLeftButtonUp);
                Container.MouseRightButtonDown += new MouseButtonEventHandler(Canvas_MouseRightButtonDown);
                Container.MouseRightButtonUp += new MouseButtonEventHandler(Canvas_MouseRightButtonUp);
                Container.MouseEnter += new MouseEventHandler(Canvas_MouseEnter);
                Container.MouseLeave += new MouseEventHandler(Canvas_MouseLeave);
                // Losing capture is the only path besides enter and leave that can clear a stuck
                // pressed flag.
                Container.LostMouseCapture += new MouseEventHandler(Canvas_LostMouseCapture);
            }
        }

        /// <summary>
        /// 一致しているか
        /// </summary>
        /// <param name="obj">一致しているか確認する対象</param>
        /// <returns>一致していたらtrue</returns>
        public bool IsEquals(object obj) { return Container == obj; }

        /// <summary>
        /// レイアウトの再計算
        /// </summary>
        public void Update()
        {
            Container.UpdateLayout();
        }

        /// <summary>
        /// 色変更
        /// </summary>
        protected virtual void ColorChanged()
        {
        }

        /// <summary>
        /// スケール変更
        /// </summary>
        protected virtual void ScaleChanged()
        {
        }

        #region 図形操作
        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="x">x座標</param>
        /// <param name="y">y座標</param>
        public void MoveShape(object obj, double x, double y)
        {
            // 各種WrapperならUIElementに変換する
            var sw = obj as IShapeWrapper;
            // A wrapper is replaced by its native shape through INativeShapeOwner, so callers can
            // pass either a wrapper or the element itself.
            if (sw != null) obj = (sw as INativeShapeOwner).NativeShape;

            UIElement elem = obj as UIElement;
            if (elem == null) return;
            // Canvas.Left and Canvas.Top are not applied to a Line, whose geometry comes from its
            // own endpoints. These attached values only take effect when the container is a
            // Canvas.
            if (elem as Line == null)
            {
                System.Windows.Controls.Canvas.SetLeft(elem, x);
                System.Windows.Controls.Canvas.SetTop(elem, y);
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="core"></param>
        public void AddShape(object obj, double x, double y)
        {
            // 各種WrapperならUIElementに変換する
            var sw = obj as IShapeWrapper;
            if (sw != null) obj = (sw as INativeShapeOwner).NativeShape;

            UIElement elem = obj as UIElement;
            if (elem == null) return;
            // An element that is already a child is neither added again nor moved.
            if (Container.Children.IndexOf(elem) > -1) return;
            Container.Children.Add(elem);
            // Positioning happens after the add, through the same unwrapping path as MoveShape.
            MoveShape(elem, x, y);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="obj">削除する図形</param>
        public void RemoveShape(object obj)
        {
            // 各種WrapperならUIElementに変換する
            var sw = obj as IShapeWrapper;
            if (sw != null) obj = (sw as INativeShapeOwner).NativeShape;

            UIElement elem = obj as UIElement;
            if (elem == null) return;
            if (Container.Children.IndexOf(elem) > -1)
            {
                // Before detaching, Left and Top are reset to 0. After detaching, a Shape is
                // shrunk to 1×1, so a removed element keeps neither its offset nor its size.
                MoveShape(elem, 0, 0);
                Container.Children.Remove(elem);
                Shape shape = elem as Shape;
                if (shape != null)
                {
                    shape.Width = 1;
                    shape.Height = 1;
                }
            }
        }
        #endregion

        /// <summary>
        /// 図形
        /// </summary>
        public IEnumerable<IShapeWrapper> Shapes
        {
            // Evaluated lazily, yielding a new ShapeWrapper for each Shape child on every
            // enumeration. Children that are not Shapes, such as TextBlocks, are skipped.
            get { return Container.Children.OfType<Shape>().Select(elem => new ShapeWrapper(elem)); }
        }

        /// <summary>
        /// 画面サイズ変更
        /// </summary>
        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Converts the WPF size args into SC args, carrying the width and height change flags
            // and both the previous and new sizes.
            SizeChanged?.Invoke(this, new SCSizeChangedArgs(e.WidthChanged, e.HeightChanged, new DoubleSize(e.PreviousSize.Width, e.PreviousSize.Height), new DoubleSize(e.NewSize.Width, e.NewSize.Height)));
        }

        /// <summary>
        /// For each button still flagged as pressed, raises a synthetic MouseUp with that button on
        /// the container. WPF turns a MouseUp with the matching button into MouseLeftButtonUp or
        /// MouseRightButtonUp, which reaches the handlers below and clears the flag.
        /// </summary>
        private void CheckMouseState()
        {
            var uiElem = Container as UIElement;

            if (MouseLeftButtonPressed)
            {
                uiElem.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                {
                    RoutedEvent = Mouse.MouseUpEvent,
                    Source = Container,
                });
            }
            if (MouseRightButtonPressed)
            {
                uiElem.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Right)
                {
                    RoutedEvent = Mouse.MouseUpEvent,
                    Source = Container,
                });
            }
        }

        void Canvas_LostMouseCapture(object sender, MouseEventArgs e)
        {
            CheckMouseState();
            // After pending ups are flushed, an input-path tool that is capturing is ended, so a
            // path cannot stay open once the mouse capture is lost.
            if (Owner.Capturing && Owner.Owner.ToolManager.Current is ToolInputPath)
            {
                Owner.Owner.ToolManager.Current.End();
            }
        }

        /// <summary>
        /// マウス移動
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            MouseMove?.Invoke(this, args);
            // Handled is copied back so a subscriber can stop the WPF routed event from
            // propagating.
            e.Handled = args.Handled;
        }

        /// <summary>
        /// マウス左ボタン上げ
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // An up with no recorded down is dropped, for example when the button was pressed
            // outside the panel and released inside it.
            if(!MouseLeftButtonPressed)return;
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            MouseLeftButtonUp?.Invoke(this, args);
            // The same args object goes to both events, so a Handled value set by either
            // subscriber wins.
            InkCanvasMouseLeftButtonUp?.Invoke(this, args);
            e.Handled = args.Handled;
            MouseLeftButtonPressed = false;
        }

        /// <summary>
        /// マウス左ボタン下げ
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseLeftButtonPressed) return;
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            // On the second click of a double-click, only MouseDoubleClick is raised, not
            // MouseLeftButtonDown. The flag is still set, so the following up is forwarded.
            if (e.ClickCount == 2) MouseDoubleClick?.Invoke(this, args);
            else MouseLeftButtonDown?.Invoke(this, args);
            e.Handled = args.Handled;
            MouseLeftButtonPressed = true;
        }

        /// <summary>
        /// マウス右ボタン下げ
        /// </summary>
        private void Canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseRightButtonPressed) return;
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            // Works like the left-button down, but without double-click handling.
            MouseRightButtonDown?.Invoke(this, args);
            e.Handled = args.Handled;
            MouseRightButtonPressed = true;
        }

        /// <summary>
        /// マウス右ボタン上げ
        /// </summary>
        private void Canvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!MouseRightButtonPressed) return;
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            MouseRightButtonUp?.Invoke(this, args);
            e.Handled = args.Handled;
            MouseRightButtonPressed = false;
        }

        /// <summary>
        /// マウスキャンバス侵入
        /// </summary>
        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            // Pending ups are flushed before enter and leave are forwarded, so subscribers never
            // see an enter or leave while a button is still marked as pressed.
            CheckMouseState();
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            MouseEnter?.Invoke(this, args);
            e.Handled = args.Handled;
        }

        /// <summary>
        /// マウスキャンバス退出
        /// </summary>
        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            CheckMouseState();
            var args = InputDevices.MouseDevice.CreateMouseArgs(Owner?.Owner, Container, e);
            MouseLeave?.Invoke(this, args);
            e.Handled = args.Handled;
        }

        /// <summary>
        /// パネル座標を変換
        /// </summary>
        /// <param name="point"></param>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public DoublePoint ConvertPointTo(DoublePoint point, IPanelWrapper relativeTo)
        {
            // Maps a point from this container's space into the other wrapper's Panel. As the
            // handling in ScreenPos shows, TranslatePoint can throw InvalidOperationException when
            // the two elements are not connected.
            return Container.TranslatePoint(point.ToWinPoint(), relativeTo.GetContainer<Panel>()).ToDoublePoint();
        }



        #region IShapeOperatorCanvasインターフェース
        /// <summary>
        /// Empty members that satisfy the IShapeOperatorCanvas interface.
        /// </summary>
        public void Hide()
        {
        }

        public void Show()
        {
        }
        #endregion
    }
}
