using ScanCanvas.Structures;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// マウスを表します。
    /// </summary>
    public interface IMouseDevice
    {
        /// <summary>
        /// 現在のカーソルを取得または設定します。
        /// </summary>
        CursorTypes Cursor { get; set; }

        /// <summary>
        /// 登録されたカーソルを取得または設定します。
        /// </summary>
        IUserCursor UserCursor { get; set; }

        /// <summary>
        /// 画面上のマウスの位置を取得します。
        /// </summary>
        DoublePoint GetPosition();
    }
}
