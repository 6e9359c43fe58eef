/*
 * Forwards arrangement work to the shared Global.ArrangeManager and keeps its result. The
 * constructor subscribes to the shared manager's progress and completion events and re-raises them
 * as this instance's events. On completion it stores the resulting mats, so the expected order is
 * Arrange, then wait for ExecuteDone, then Deploy each mat by number, then Clear.
 */
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;

namespace ScanCanvas.UIOperationImplementer
{
    /// <summary>
    /// スキャンキャンバス上での 並べ替え に関する処理を実現するクラスです。
    /// </summary>
    public class ArrangeImplementer
    {
        /// <summary>
        /// Null until ExecuteDone arrives and again after Clear.
        /// </summary>
        IList<IMat> mMats;

        /// <summary>
        /// 並べ替え処理の進捗状況が更新された場合に発生するイベントです。
        /// </summary>
        public event ArrangeProgressEventHandler Progress;

        /// <summary>
        /// 並べ替え処理の進捗状況が完了した場合に発生するイベントです。
        /// </summary>
        public event ArrangeExecuteDoneEventHandler ExecuteDone;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ArrangeImplementer()
        {
            // Each instance subscribes to the shared manager, so every instance receives the
            // events of every run, including runs started by other instances.
            Global.ArrangeManager.Progress += ArrangeManager_Progress;
            Global.ArrangeManager.ExecuteDone += ArrangeManager_ExecuteDone;
        }

        private void ArrangeManager_Progress(object sender, ArrangeProgressEventArgs e)
        {
            Progress?.Invoke(this, e);
        }

        private void ArrangeManager_ExecuteDone(object sender, ArrangeExecuteDoneEventArgs e)
        {
            // The mats are stored before the event is raised, so ExecuteDone handlers can already
            // call Deploy.
            this.mMats = e.Mats;
            ExecuteDone?.Invoke(this, e);
        }

        /// <summary>
        /// 指定されたキャンバスのオブジェクトを並び替え機能を実施し、キャンバスに渡す時のデータを生成します。
        /// </summary>
        /// <param name="src">並び替え対象のキャンバスのマネージャー</param>
        /// <param name="matBounds">使用するマットの範囲</param>
        public void Arrange(IManager src, Rect matBounds)
        {
            Global.ArrangeManager.Execute(src, matBounds);
        }

        /// <summary>
        /// 配置の処理が完了した結果作られたキャンバスのデータを指定されたキャンバスマネージャーに転送します。
        /// </summary>
        /// <param name="no">マットの番号</param>
        /// <param name="dest">転送先のキャンバスのマネージャー</param>
        public void Deploy(int no, IManager dest)
        {
            // A missing result or an out-of-range number is ignored: with 3 mats, only 0 to 2
            // deploy.
            if (this.mMats != null &&
                no > -1 && no < this.mMats.Count)
            {
                this.mMats[no].Deploy(dest);
            }
        }

        /// <summary>
        /// 処理結果を破棄します。
        /// </summary>
        public void Clear()
        {
            // The list is emptied and the reference dropped, so Deploy does nothing until the next
            // ExecuteDone.
            this.mMats?.Clear();
            this.mMats = null;
        }
    }
}
