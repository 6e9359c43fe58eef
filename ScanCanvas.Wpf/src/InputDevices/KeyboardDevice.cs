using System;
using System.Windows.Input;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// WPFのキーボードの修飾キーの状態です。On Windows Control is the physical Ctrl key, and there
    /// is no Command key.
    /// </summary>
    public class KeyboardDevice : IKeyboardDevice
    {
        Action mCallback;

        /// <summary>
        /// Shiftキー
        /// </summary>
        public bool Shift => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

        /// <summary>
        /// Ctrlキー
        /// </summary>
        public bool Control => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

        /// <summary>
        /// 物理的なCtrlキー
        /// </summary>
        public bool RawControl => Control;

        /// <summary>
        /// Altキー
        /// </summary>
        public bool Alt => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

        /// <summary>
        /// commandキー。Windows has none.
        /// </summary>
        public bool Command => false;

        /// <summary>
        /// 修飾キーの変化の監視を開始します。Only one watch runs at a time; a second start is
        /// refused with false. The callback runs on every key press or release that reaches the
        /// application, modifier or not.
        /// </summary>
        public bool StartWatchModifierKeys(Action callback)
        {
            if (mCallback != null)
            {
                return false;
            }
            mCallback = callback;
            InputManager.Current.PostProcessInput += OnPostProcessInput;
            return true;
        }

        /// <summary>
        /// 修飾キーの変化の監視を終了します。
        /// </summary>
        public void EndWatchModifierKeys()
        {
            if (mCallback == null)
            {
                return;
            }
            InputManager.Current.PostProcessInput -= OnPostProcessInput;
            mCallback = null;
        }

        private void OnPostProcessInput(object sender, ProcessInputEventArgs e)
        {
            if (e.StagingItem.Input is KeyEventArgs key && (key.RoutedEvent == Keyboard.KeyDownEvent || key.RoutedEvent == Keyboard.KeyUpEvent))
            {
                mCallback?.Invoke();
            }
        }
    }
}
