/*
 * Keeps a bounded, linear undo and redo stack of XML snapshots of the document held by an
 * FcmxFile. PushDo serializes the live document into the slot at mIndex and clears any entries
 * after it; Undo and Redo move mIndex and restore the document from that slot while keeping canvas
 * scale, align-mark visibility and canvas type as they were. Prohibit and Unprohibit nest, so a
 * run of edits yields one snapshot taken at the outermost Prohibit. Init must run before pushing
 * or notifying.
 */
using ScanCanvas.Fcmx;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using System;
using System.Xml.Linq;

namespace ScanCanvas.History
{
    public class HistoryManager : ManagerBase, IHistoryManager
    {
        /// <summary>
        /// 用于存储上下文的Fcmx
        /// </summary>
        FcmxFile mFcmx;
        /// <summary>
        /// 用于存储历史记录的Fcmx数组
        /// </summary>
        XElement[] mHistories;
        /// <summary>
        /// 当前历史记录索引， 如果处于恢复状态， 则mIndex必然等于mMaxCount- 1
        /// 用于回退区分是处于压栈状态， 还是回退标记， 只能在该值不等于mMaxCount - 1的情况下进行压栈， 在进行恢复压栈的操作的时候，必而需要重置索引
        /// </summary>
        int mIndex;
        /// <summary>
        /// 存储堆栈的最大长度
        /// </summary>
        int mMaxCount;
        /// <summary>
        /// 堆栈中最高索引
        /// </summary>
        int mHighIndex;
        /// <summary>
        /// 是否在加载状态
        /// </summary>
        bool mProcessingLoad;

        /// <summary>
        /// 禁止压栈标记
        /// </summary>
        int mProhibit;
        /// <summary>
        /// 禁止时保存的Fcmx
        /// </summary>
        XElement mProhibitsFcmx;

        /// <summary>
        /// Raised from CallChanged once Init has run, after each push, load and Clear.
        /// </summary>
        public event HistoryChangedEventHandler Changed;

        /// <summary>
        /// 最大路径长度
        /// </summary>
        public int MaxCount => mMaxCount - 1;

        /// <summary>
        /// 是否可以撤销
        /// </summary>
        public bool CanUndo => mIndex > 0;

        /// <summary>
        /// 是否可以恢复
        /// </summary>
        public bool CanRedo => mIndex < mHighIndex && GetCurrent() != null && GetCurrent(1) != null;

        /// <summary>
        /// 不依赖选区
        /// </summary>
        public bool NeedSelection =>  false;

        /// <summary>
        /// 当所有路径都是空的时候
        /// </summary>
        public bool IsEmpty => mHistories.Length == 0 ||
                            (mIndex == 0 && mHistories[0] == null);

        /// <summary>
        /// 构造路径实例
        /// </summary>
        /// <param name="maxCount"></param>
        public HistoryManager(int maxCount)
        {
            // One slot more than requested: with maxCount 3 the array has 4 slots and mHighIndex
            // is 3, which stays fixed afterwards.
            mMaxCount = maxCount + 1;
            mHighIndex = mMaxCount - 1;
            //初始化路径
            Clear();
        }

        public override void Init()
        {
            // Until this runs, mFcmx is null, so the Clear called from the constructor sends no
            // change notification.
            mFcmx = new FcmxFile(Owner);
        }

        /// <summary>
        /// 调用 Changed
        /// </summary>
        void CallChanged()
        {
            if (mFcmx == null)
            {
                return;
            }

            Changed?.Invoke(this, new HistoryChangedEventArgs());

            Owner?.MessageCenter.Send(new HistoryMessage_Changed());
        }

        void InnerPushDo(XElement fcmx)
        {
            //如果不是历史记录, 首先检测压栈是否合法，为了避免在异步执行的过程中， 将本压栈状态转让个另外的 历史记录
            if (mProcessingLoad || fcmx == null)//如果正在进行回退的载入, 那么不允许进行压栈	
            {
                return;
            }

            // This is only true when mIndex equals mMaxCount, meaning every slot is filled, so the
            // oldest snapshot is dropped by shifting left. With 4 full slots and mIndex 4, slot 0
            // is lost, mIndex becomes 3 and the new snapshot lands in slot 3.
            if (mIndex > mHighIndex)
            {
                for (int i = 1; i < mMaxCount; i++)
                {
                    mHistories[i - 1] = mHistories[i];
                }
                mIndex = mHighIndex;
            }

            mHistories[mIndex++] = fcmx;

            // Entries after the new one are undone steps, and clearing them ends any Redo once a
            // new edit is pushed.
            for (int i = mIndex; i < mMaxCount; i++)
            {
                mHistories[i] = null;   // 升天了
            }

            // 通知历史记录发生变化
            CallChanged();
        }

        public void PushDo()
        {
            // While prohibited, pushes are ignored, and Unprohibit pushes the saved snapshot once
            // instead.
            if (mProhibit > 0) return;
            InnerPushDo(mFcmx.ToXml(true));
        }

        /// <summary>
        /// 获取当前记录的XElement
        /// </summary>
        /// <param name="delta"></param>
        /// <returns></returns>
        XElement GetCurrent(int delta = 0)
        {
            int index = mIndex + delta;
            // Positions out of range, including mIndex equal to mMaxCount on a full stack, read as
            // null.
            if (index > -1 && index < mMaxCount)
            {
                return mHistories[index];
            }

            return null;
        }

        void Load(int delta)
        {
            try
            {
                //设置为加载状态， 在加载的状态不允许压栈
                mProcessingLoad = true;

                // The index moves before reading, so Undo loads the previous slot and Redo the
                // next.
                mIndex += delta;

                // 从历史记录中回复上下文
                XElement element = GetCurrent();
                if (element != null)
                {
                    // These settings are captured before FromXml overwrites them from the
                    // snapshot, and are reapplied afterwards.
                    double scale = Owner.CanvasManager.Scale;
                    bool alignMarkVisible = Owner.CanvasManager.AlignMarkVisible;
                    CanvasMatType type = Owner.CanvasManager.Type;
                    var size = Owner.CanvasManager.CanvasBack.CurrentSizeInfo.AllSizeSC;

                    mFcmx.FromXml(element, false);

                    if (type == CanvasMatType.RollFeederP || type == CanvasMatType.RollFeederL ||
                        type == CanvasMatType.Free || type == CanvasMatType.Tiling)
                    {
                        // 重置画布类型还原撤销数据时CANVAS类型会被改成Special导致再次处理时丢失画布尺寸，这里重新设一次确保画布类型还原时能从步骤数据中取得尺寸
                        Owner.CanvasManager.SetCanvasTypeFreeSize(type, size.W, size.H, ScanCanvas.Geometry.UnitConverter.Unit.sc);
                    }
                    else
                    {
                        // RecoverAll中会强制从FCMX读入纸张尺寸，若这里写错，加载Fcmx时会把撤销之前的临时数据覆盖
                        Owner.CanvasManager.SetCanvasType(type);
                    }

                    Owner.CanvasManager.Scale = scale;
                    Owner.CanvasManager.AlignMarkVisible = alignMarkVisible;
                }

                // 更新状态
                Owner.SelectionManager.UpdateSelectionState();

                // 通知历史记录发生变化
                CallChanged();
            }
            finally
            {
                // 结束加载状态, 允许压栈
                mProcessingLoad = false;
            }
        }

        // 前进
        public void Redo()
        {
            if (!CanRedo) return;
            // The begin and end messages enclose the whole restore, including the Changed
            // notification sent inside Load.
            Owner.MessageCenter.Send(new HistoryMessage_BeginRedo());
            Load(1);
            Owner.MessageCenter.Send(new HistoryMessage_EndRedo());
        }

        // 回退
        public void Undo()
        {
            if (!CanUndo) return;
            // When the current slot is empty and pushes are allowed, the live document is saved there
            // first so it can be redone, and the index is stepped back to the slot just pushed.
            if (mProhibit == 0 && GetCurrent() == null)
            {
                PushDo();
                mIndex--;
            }
            Owner.MessageCenter.Send(new HistoryMessage_BeginUndo());
            Load(-1);
            Owner.MessageCenter.Send(new HistoryMessage_EndUndo());
        }

        public void Prohibit(bool saveContext = true)
        {
            // Only the outermost call of a nested series takes the snapshot.
            if (mProhibit == 0)
            {
                if (saveContext)
                {
                    // With saveContext false nothing is stored, and the later push is skipped
                    // because InnerPushDo ignores null.
                    mProhibitsFcmx = mFcmx.ToXml(true);
                }
            }
            mProhibit++;
        }

        public void Unprohibit(bool needPush = true)
        {
            mProhibit--;

            // Surplus calls are clamped to zero; with no snapshot stored, the push below then does
            // nothing.
            if (mProhibit < 0)
            {
                mProhibit = 0;
            }

            if (mProhibit == 0)
            {
                if (needPush)
                {
                    InnerPushDo(mProhibitsFcmx);
                }
                mProhibitsFcmx = null;
            }
        }

        public void Clear()
        {
            // Discards all snapshots; capacity and mHighIndex stay unchanged.
            mHistories = new XElement[mMaxCount];
            mIndex = 0;
            mProhibit = 0;
            mProhibitsFcmx = null;

            CallChanged();
        }

        public void Cancel()
        {
            // Restores the document to the snapshot from the outermost Prohibit and ends the span
            // without adding a history entry.
            mFcmx.FromXml(mProhibitsFcmx, false);
            mProhibit = 0;
            mProhibitsFcmx = null;
        }
    }
}
