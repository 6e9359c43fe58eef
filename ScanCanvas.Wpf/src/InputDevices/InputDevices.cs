/*
 * Holds one WPF keyboard and one WPF mouse, built in the constructor; the private setters keep
 * both fixed for the object's life.
 */
namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// WPFのキーボードとマウスです。
    /// </summary>
    public class InputDevices : IInputDevices
    {
        /// <summary>
        /// キーボード
        /// </summary>
        public IKeyboardDevice Keyboard { get; private set; }

        /// <summary>
        /// マウス
        /// </summary>
        public IMouseDevice Mouse { get; private set; }

        public InputDevices()
        {
            Keyboard = new KeyboardDevice();
            Mouse = new MouseDevice();
        }
    }
}
