using System.Collections.Generic;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// 整列処理の終了イベント情報を提供します。
    /// </summary>
    public class ArrangeExecuteDoneEventArgs : System.EventArgs
    {
        /// <summary>
        /// Matリストを取得します。
        /// </summary>
        public IList<IMat> Mats { get; private set; }

        /// <summary>
        /// ArrangeExecuteDoneEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="mats">Matリスト</param>
        public ArrangeExecuteDoneEventArgs(IList<IMat> mats)
        {
            // The list reference is kept as passed, so later changes to the caller's list are
            // visible through Mats.
            Mats = mats;
        }
    }
}
