/*
 * Event argument types passed with canvas mouse, keyboard, canvas-manager, cursor-query,
 * size-change and selection-frame events. Mouse arguments carry one settable position per
 * coordinate space plus a Handled flag, while key and size arguments are fixed by their
 * constructors. The selection-frame arguments extend the mouse arguments and set the target object
 * through a protected setter from their own constructors, so handlers get both the mouse data and
 * the object being dragged. The cursor query argument lets a handler test a candidate handle point
 * against the mouse position and write back the cursor it decides on.
 */
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.InputDevices;
using ScanCanvas.Text;
using System;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// マウスイベント情報
    /// </summary>
    public class SCMouseEventArgs : EventArgs
    {
        /// <summary>
        /// マウスボタン
        /// </summary>
        public MouseButton Button { get; set; }

        /// <summary>
        /// マウスボタンの押下状態
        /// </summary>
        public MouseButtonState ButtonState { get; set; }


        /// <summary>
        /// イベント処理済みか
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// 画面上の座標
        /// </summary>
        public DoublePoint GlobalPosition { get; set; }

        /// <summary>
        /// ウィンドウローカル座標
        /// </summary>
        public DoublePoint LocalPosition { get; set; }

        /// <summary>
        /// 選択対象座標
        /// </summary>
        public DoublePoint SelectPosition { get; set; }
        /// <summary>
        /// Root要素座標
        /// </summary>
        public DoublePoint RootPosition { get; set; }

        /// <summary>
        /// キャンバス上座標
        /// </summary>
        public DoublePoint CanvasPosition { get; set; }

        /// <summary>
        /// Leaves every property at its type's default; callers fill in the button, state and
        /// positions they need.
        /// </summary>
        public SCMouseEventArgs()
        {
        }

        /// <summary>
        /// Sets only the button; button state, Handled and all positions keep their defaults until
        /// the caller assigns them.
        /// </summary>
        public SCMouseEventArgs(MouseButton button)
        {
            this.Button = button;
        }
    }

    /// <summary>
    /// キーボードイベント情報
    /// </summary>
    public class SCKeyEventArgs : EventArgs
    {
        /// <summary>
        /// キーが押されているかどうか
        /// </summary>
        public bool IsDown { get; private set; }

        /// <summary>
        /// キーが離されているかどうか
        /// </summary>
        public bool IsUp { get; private set; }

        /// <summary>
        /// 押されたキー
        /// </summary>
        public SCKey Key { get; private set; }

        /// <summary>
        /// Shiftキーが押されているかどうか
        /// </summary>
        public bool Shift { get; private set; }

        /// <summary>
        /// Ctrlキーが押されているかどうか
        /// </summary>
        public bool Ctrl { get; private set; }

        /// <summary>
        /// Altキー(Mac:optionキー)が押されているかどうか
        /// </summary>
        public bool Alt { get; private set; }

        /// <summary>
        /// 継続的に押されている状態かどうか
        /// </summary>
        /// <remarks>WindowsならIsComponent、MacならautoRepeat相当であることを想定している</remarks>
        public bool IsRepeat { get; private set; }

        /// <summary>
        /// All flags are independent inputs and nothing checks them against each other; IsRepeat
        /// defaults to false for sources that do not report key repeat.
        /// </summary>
        public SCKeyEventArgs(SCKey key, bool isDown, bool isUp, bool shift, bool ctrl, bool alt, bool isRepeat = false)
        {
            this.Key = key;
            this.IsDown = isDown;
            this.IsUp = isUp;
            this.Shift = shift;
            this.Ctrl = ctrl;
            this.Alt = alt;
            this.IsRepeat = isRepeat;
        }
    }

    /// <summary>
    /// キャンバスイベントのイベント情報
    /// </summary>
    public class SCCanvasEventArgs : EventArgs
    {
        /// <summary>
        /// キャンバスマネージャのインスタンス
        /// </summary>
        public ICanvasManager CanvasManager { get; private set; }

        /// <param name="canvasman">キャンバスマネージャのインスタンス</param>
        public SCCanvasEventArgs(ICanvasManager canvasman)
        {
            this.CanvasManager = canvasman;
        }
    }

    /// <summary>
    /// カーソル形状イベントのイベント情報
    /// </summary>
    public class SCQueryCursorEventArgs : EventArgs
    {
        /// <summary>
        /// マウスカーソルへの一致判定余白
        /// </summary>
        protected const int MARGIN = 10;       //マウスカーソルへの一致判定余白

        /// <summary>
        /// 決定したマウスカーソル
        /// </summary>
        public CursorTypes Cursor { get; set; }

        /// <summary>
        /// オブジェクト上座標
        /// </summary>
        public DoublePoint MousePos { get; set; }               //Object上座標

        /// <summary>
        /// オブジェクト座標系矩形
        /// </summary>
        public Rect ShapeBounds { get; set; }                   //Objectの矩形（これに含まれていればOK）

        /// <summary>
        /// オブジェクト上の位置かどうか
        /// </summary>
        public bool CheckAt(double x, double y)
        {
            // Compares each axis separately with a strict less-than, so the hit area is a square
            // of side just under twice MARGIN centred on the point. Example: with MousePos (100,
            // 100), CheckAt(109, 95) gives distances 9 and 5, both below 10, so true; CheckAt(110,
            // 100) gives 10 on X, which is not below 10, so false. The point must be given in the
            // same object coordinates as MousePos.
            return Math.Abs(this.MousePos.X - x) < MARGIN && Math.Abs(this.MousePos.Y - y) < MARGIN;
        }
    }

    /// <summary>
    /// サイズ変更イベントのイベント情報
    /// </summary>
    public class SCSizeChangedArgs : EventArgs
    {
        /// <summary>
        /// 幅が変化したかどうか
        /// </summary>
        public bool WidthChanged { get; private set; }

        /// <summary>
        /// 高さが変化したかどうか
        /// </summary>
        public bool HeightChanged { get; private set; }

        /// <summary>
        /// 変更前のサイズ
        /// </summary>
        public DoubleSize PreviousSize { get; private set; }

        /// <summary>
        /// 変更後のサイズ
        /// </summary>
        public DoubleSize NewSize { get; private set; }

        /// <summary>
        /// The changed flags are taken from the caller rather than derived by comparing the two
        /// sizes, so they hold whatever the caller decides.
        /// </summary>
        public SCSizeChangedArgs(bool widthChanged, bool heightChanged, DoubleSize previousSize, DoubleSize newSize)
        {
            this.WidthChanged = widthChanged;
            this.HeightChanged = heightChanged;
            this.PreviousSize = previousSize;
            this.NewSize = newSize;
        }
    }

    /// <summary>
    /// 選択枠のハンドルを操作するためのマウスイベント情報の基類
    /// </summary>
    public class SCSelectionFrameBaseMouseEventArgs : SCMouseEventArgs
    {
        /// <summary>
        /// 操作対象のオブジェクト
        /// </summary>
        public IScanCanvasObject SCObject { get; protected set; }
    }

    /// <summary>
    /// 選択枠の制御点ドラッグのマウスイベント情報
    /// </summary>
    public class SCSelectionFramePointMouseEventArgs : SCSelectionFrameBaseMouseEventArgs
    {
        /// <summary>
        /// ドラッグする制御点の座標位置
        /// </summary>
        public PointPosition PointPosition { get; private set; }

        /// <param name="scobject">操作対象のオブジェクト</param>
        /// <param name="pointPosition">ドラッグする制御点の座標位置</param>
        public SCSelectionFramePointMouseEventArgs(IScanCanvasObject scobject, PointPosition pointPosition)
        {
            // The target is fixed here along with the handle position; neither has a public
            // setter.
            this.SCObject = scobject;
            this.PointPosition = pointPosition;
        }
    }

    /// <summary>
    /// 選択枠の回転制御点ドラッグのマウスイベント情報
    /// </summary>
    public class SCSelectionFrameRotationPointMouseEventArgs : SCSelectionFrameBaseMouseEventArgs
    {
        /// <param name="scobject">操作対象のオブジェクト</param>
        public SCSelectionFrameRotationPointMouseEventArgs(IScanCanvasObject scobject)
        {
            // Rotation needs only the target object; the mouse fields inherited from the base are
            // left for the caller to fill.
            this.SCObject = scobject;
        }
    }

    /// <summary>
    /// 選択枠の移動エリアドラッグのマウスイベント情報
    /// </summary>
    public class SCSelectionFrameMoveAreaMouseEventArgs : SCSelectionFrameBaseMouseEventArgs
    {
        /// <param name="scobject">操作対象のオブジェクト</param>
        public SCSelectionFrameMoveAreaMouseEventArgs(IScanCanvasObject scobject)
        {
            // Only the target object is stored; no handle position is needed to move the whole
            // frame.
            this.SCObject = scobject;
        }
    }

    /// <summary>
    /// 選択枠のパスフィッティング制御点ドラッグのマウスイベント情報
    /// </summary>
    public class SCSelectionFramePathFittingPointMouseEventArgs : SCSelectionFrameBaseMouseEventArgs
    {
        /// <summary>
        /// Same shape as the rotation and move-area variants: only the target object is recorded,
        /// and a distinct type lets handlers tell the path-fitting handle apart.
        /// </summary>
        public SCSelectionFramePathFittingPointMouseEventArgs(IScanCanvasObject scobject)
        {
            this.SCObject = scobject;
        }
    }
}
