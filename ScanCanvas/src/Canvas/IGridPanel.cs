using ScanCanvas.InputDevices;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 各キャンバスを重ねて収めるルートのパネルです。
    /// </summary>
    public interface IGridPanel : IPanelWrapper
    {
        /// <summary>
        /// カーソルを設定します。
        /// </summary>
        void SetCursor(CursorTypes cursorType);
    }
}
