/*
 * Keeps a table from each drag condition to a fixed set of three flags saying whether a drag
 * scrolls the view, moves objects or selects a range. Register builds a new DragAction and
 * overwrites any earlier entry for an equal condition. Get returns that entry or null, so callers
 * must handle a condition that was never registered.
 */
using System.Collections.Generic;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// 状況ごとに、ドラッグで何をするか(スクロール、オブジェクトの移動、範囲選択)を定義するクラスです。
    /// </summary>
    public class ModifierKeyDragConfig
    {
        /// <summary>
        /// ドラッグで行う動作です。
        /// </summary>
        public sealed class DragAction
        {
            /// <param name="scroll">ビューをスクロールするか</param>
            /// <param name="move">オブジェクトを動かすか</param>
            /// <param name="select">範囲選択するか</param>
            public DragAction(bool scroll, bool move, bool select)
            {
                Scroll = scroll;
                Move = move;
                Select = select;
            }

            /// <summary>
            /// ビューをスクロールするかを取得します。
            /// </summary>
            public bool Scroll { get; }

            /// <summary>
            /// オブジェクトを動かすかを取得します。
            /// </summary>
            public bool Move { get; }

            /// <summary>
            /// 範囲選択するかを取得します。
            /// </summary>
            public bool Select { get; }
        }

        /// <summary>
        /// Keyed by the condition's equality, so two equal conditions share one entry.
        /// </summary>
        private readonly Dictionary<DragCondition, DragAction> mActions = new Dictionary<DragCondition, DragAction>();

        /// <summary>
        /// 状況にドラッグの動作を割り当てます。同じ状況は置き換えます。
        /// </summary>
        public void Register(DragCondition condition, bool scroll, bool move, bool select)
        {
            mActions[condition] = new DragAction(scroll, move, select);
        }

        /// <summary>
        /// 状況に割り当てたドラッグの動作を取得します。割り当てがない場合はnullです。
        /// </summary>
        public DragAction Get(DragCondition condition)
        {
            // TryGetValue avoids the KeyNotFoundException the indexer would throw for a missing
            // condition.
            return mActions.TryGetValue(condition, out var action) ? action : null;
        }
    }
}
