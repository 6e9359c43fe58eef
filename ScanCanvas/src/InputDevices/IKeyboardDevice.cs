using System;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// キーボードの修飾キーの状態を表します。
    /// </summary>
    public interface IKeyboardDevice
    {
        /// <summary>
        /// Shiftキーが押されているかを取得します。
        /// </summary>
        bool Shift { get; }

        /// <summary>
        /// Ctrlキー(Mac:commandキー)が押されているかを取得します。
        /// </summary>
        bool Control { get; }

        /// <summary>
        /// 物理的なControlキーが押されているかを取得します。
        /// </summary>
        bool RawControl { get; }

        /// <summary>
        /// Altキー(Mac:optionキー)が押されているかを取得します。
        /// </summary>
        bool Alt { get; }

        /// <summary>
        /// commandキーが押されているかを取得します。
        /// </summary>
        bool Command { get; }

        /// <summary>
        /// 修飾キーの変化の監視を開始します。
        /// </summary>
        /// <returns>監視を開始した場合はtrue。すでに監視中の場合はfalse。</returns>
        bool StartWatchModifierKeys(Action callback);

        /// <summary>
        /// 修飾キーの変化の監視を終了します。
        /// </summary>
        void EndWatchModifierKeys();
    }
}
