/*
 * Tracks mouse buttons, modifier keys, capture and drag state for a canvas tool, and turns each
 * public mouse call into a protected virtual hook for a subclass to override. Each public mouse
 * method first stores the event args and rebuilds the modifier bits from the global keyboard, so
 * hooks read the current MouseEventArgs, Shift, Control and Alt. A left press sets Capturing and
 * takes native capture when needCapture is set, and a move while capturing sets Dragging. The
 * cursor shown is the one registered for Mode, sent through the assigned selector; setting Mode,
 * registering a cursor for the current mode, or assigning a selector each reapplies it.
 */
using System.Collections.Generic;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// ツールの基底クラスです。The tool manager feeds it the canvas mouse input; the input
    /// device status keeps the pressed buttons and modifier keys (InputDeviceState flags), and the
    /// mode picks the cursor registered for it.
    /// </summary>
    public abstract class ToolBase : IToolBase
    {
        /// <summary>
        /// Keyed by mode value; registering again for the same mode replaces the earlier cursor.
        /// </summary>
        private readonly Dictionary<int, object> mCursors = new Dictionary<int, object>();
        /// <summary>
        /// When false, Capturing still follows the left button, but no native capture is taken or
        /// released.
        /// </summary>
        private readonly bool mNeedCapture;
        /// <summary>
        /// Null until AssignSelector is called, and while null Update does nothing.
        /// </summary>
        private ISelectorForTool mSelector;
        /// <summary>
        /// Starts at 0, so the cursor registered for mode 0 is shown until Mode is set.
        /// </summary>
        private int mMode;

        /// <param name="owner">親のツールマネージャー</param>
        /// <param name="needCapture">押している間マウスをキャプチャーするか</param>
        protected ToolBase(IToolManager owner, bool needCapture = false)
        {
            Owner = owner;
            mNeedCapture = needCapture;
        }

        /// <summary>
        /// 親のツールマネージャーを取得します。
        /// </summary>
        public IToolManager Owner { get; }

        /// <summary>
        /// 所属するManagerを取得します。
        /// </summary>
        protected IManager Manager => Owner.Owner;

        /// <summary>
        /// ツールの名前を取得します。
        /// </summary>
        public string Name => GetName();

        /// <summary>
        /// ツールの名前を返します。
        /// </summary>
        protected abstract string GetName();

        /// <summary>
        /// 押されているボタンと修飾キー(InputDeviceStateの組み合わせ)を取得します。
        /// </summary>
        public int InputDeviceStatus { get; private set; }

        /// <summary>
        /// このツールの使用中に選択を解除できるかを取得します。
        /// </summary>
        public virtual bool CanClearSelection => true;

        /// <summary>
        /// 左ボタンを押したまま動かしているかを取得します。
        /// </summary>
        public bool Dragging { get; private set; }

        /// <summary>
        /// 左ボタンを押している間trueです。
        /// </summary>
        protected bool Capturing { get; private set; }

        /// <summary>
        /// 最後に受けたマウスイベントを取得します。
        /// </summary>
        protected SCMouseEventArgs MouseEventArgs { get; private set; }

        /// <summary>
        /// カーソルを選ぶツールの状態を取得または設定します。
        /// </summary>
        protected int Mode
        {
            get { return mMode; }
            set
            {
                mMode = value;
                // Runs even when the value is unchanged; if no cursor is registered for the new
                // mode, the current cursor stays on screen.
                Update();
            }
        }

        /// <summary>
        /// ツールの使用を始めます。
        /// </summary>
        public virtual void Begin()
        {
            // Clears button and modifier bits so a press left over from an earlier use of the tool
            // is not seen.
            InputDeviceStatus = InputDeviceState.Normal;
            Dragging = false;
            Capturing = false;
            Update();
        }

        /// <summary>
        /// ツールの使用を終えます。
        /// </summary>
        public virtual void End()
        {
            // ReleaseCapture also sets Capturing to false, so End needs no separate reset.
            ReleaseCapture();
            InputDeviceStatus = InputDeviceState.Normal;
            Dragging = false;
        }

        /// <summary>
        /// 現在の状態に登録されたカーソルを表示します。
        /// </summary>
        public void Update()
        {
            // Without a selector or a cursor for the current mode, the previously set cursor is
            // left as is.
            if (mSelector != null && mCursors.TryGetValue(mMode, out var cursor))
            {
                mSelector.SetCursor(cursor);
            }
        }

        /// <summary>
        /// 状態に応じたカーソルを登録します。
        /// </summary>
        public void RegistCursor(int status, object cursor)
        {
            mCursors[status] = cursor;
            // Cursors registered for other modes are stored without changing what is shown.
            if (status == mMode)
            {
                Update();
            }
        }

        /// <summary>
        /// カーソルの表示先を割り当てます。
        /// </summary>
        public void AssignSelector(ISelectorForTool selector)
        {
            mSelector = selector;
            Update();
        }

        void SetModifiers()
        {
            var keyboard = Global.InputDevices?.Keyboard;
            // Keeps only the button bits and rebuilds the modifier bits from the keyboard, so a
            // released key drops out; e.g. LButton|Shift with Shift now up becomes LButton. With
            // no keyboard, all modifier bits are cleared.
            int status = InputDeviceStatus & (InputDeviceState.LButton | InputDeviceState.RButton);
            if (keyboard != null)
            {
                if (keyboard.Shift) status |= InputDeviceState.Shift;
                if (keyboard.Control) status |= InputDeviceState.Control;
                if (keyboard.Alt) status |= InputDeviceState.Alt;
            }
            InputDeviceStatus = status;
        }

        /// <summary>
        /// Shiftキーが押されているかを取得します。
        /// </summary>
        protected bool Shift => (InputDeviceStatus & InputDeviceState.Shift) != 0;

        /// <summary>
        /// Ctrlキーが押されているかを取得します。
        /// </summary>
        protected bool Control => (InputDeviceStatus & InputDeviceState.Control) != 0;

        /// <summary>
        /// Altキーが押されているかを取得します。
        /// </summary>
        protected bool Alt => (InputDeviceStatus & InputDeviceState.Alt) != 0;

        void ReleaseCapture()
        {
            // Native capture is released only when this tool took it: a left press in progress and
            // needCapture set.
            if (Capturing && mNeedCapture)
            {
                Manager.CanvasManager.Capturing = false;
                Global.NativeOperator?.ReleaseMouseCapture(Manager.CanvasManager.CanvasView);
            }
            Capturing = false;
        }

        /// <summary>
        /// 左ボタンの押下を処理します。
        /// </summary>
        public void MouseLeftButtonDown(SCMouseEventArgs e)
        {
            MouseEventArgs = e;
            // Set before SetModifiers, which keeps button bits, so DoMouseLDown sees LButton.
            InputDeviceStatus |= InputDeviceState.LButton;
            SetModifiers();
            Capturing = true;
            // A new press starts as not dragging; only a later MouseMove while capturing sets
            // Dragging.
            Dragging = false;
            if (mNeedCapture)
            {
                Manager.CanvasManager.Capturing = true;
                Global.NativeOperator?.CaptureMouse(Manager.CanvasManager.CanvasView);
            }
            DoMouseLDown();
        }

        /// <summary>
        /// 左ボタンの解放を処理します。
        /// </summary>
        public void MouseLeftButtonUp(SCMouseEventArgs e)
        {
            MouseEventArgs = e;
            SetModifiers();
            // The hook runs before the LButton bit and Dragging are cleared, so DoMouseLUp can
            // still tell a finished drag from a plain click.
            DoMouseLUp();
            InputDeviceStatus &= ~InputDeviceState.LButton;
            Dragging = false;
            ReleaseCapture();
        }

        /// <summary>
        /// 右ボタンの押下を処理します。
        /// </summary>
        public void MouseRightButtonDown(SCMouseEventArgs e)
        {
            MouseEventArgs = e;
            InputDeviceStatus |= InputDeviceState.RButton;
            SetModifiers();
            DoMouseRDown();
        }

        /// <summary>
        /// 右ボタンの解放を処理します。
        /// </summary>
        public void MouseRightButtonUp(SCMouseEventArgs e)
        {
            MouseEventArgs = e;
            SetModifiers();
            DoMouseRUp();
            // As with the left button, RButton stays set during DoMouseRUp; right-button calls
            // never touch capture or Dragging.
            InputDeviceStatus &= ~InputDeviceState.RButton;
        }

        /// <summary>
        /// マウスの移動を処理します。
        /// </summary>
        public void MouseMove(SCMouseEventArgs e)
        {
            MouseEventArgs = e;
            SetModifiers();
            if (Capturing)
            {
                // Any move while the left button is held counts as a drag; there is no distance
                // threshold.
                Dragging = true;
            }
            DoMouseMove();
        }

        /// <summary>
        /// ダブルクリックを処理します。
        /// </summary>
        public void MouseDoubleClick(SCMouseEventArgs e)
        {
            MouseEventArgs = e;
            SetModifiers();
            DoMouseDoubleClick();
        }

        /// <summary>
        /// 左ボタンが押されたときの処理です。
        /// </summary>
        protected virtual void DoMouseLDown()
        {
        }

        /// <summary>
        /// 左ボタンが離されたときの処理です。
        /// </summary>
        protected virtual void DoMouseLUp()
        {
        }

        /// <summary>
        /// 右ボタンが押されたときの処理です。
        /// </summary>
        protected virtual void DoMouseRDown()
        {
        }

        /// <summary>
        /// 右ボタンが離されたときの処理です。
        /// </summary>
        protected virtual void DoMouseRUp()
        {
        }

        /// <summary>
        /// マウスが動いたときの処理です。
        /// </summary>
        protected virtual void DoMouseMove()
        {
        }

        /// <summary>
        /// ダブルクリックされたときの処理です。
        /// </summary>
        protected virtual void DoMouseDoubleClick()
        {
        }
    }
}
