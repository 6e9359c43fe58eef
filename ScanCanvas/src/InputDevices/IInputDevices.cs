namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// 入力デバイスを表します。
    /// </summary>
    public interface IInputDevices
    {
        /// <summary>
        /// キーボードを取得します。
        /// </summary>
        IKeyboardDevice Keyboard { get; }

        /// <summary>
        /// マウスを取得します。
        /// </summary>
        IMouseDevice Mouse { get; }
    }
}
