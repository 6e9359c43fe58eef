using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Messages
{
    /// <summary>
    /// エンジン内のメッセージを受信者に配信するクラスです。Send delivers at once, Post queues
    /// the message and delivers it on the UI context (or on Flush).
    /// </summary>
    public class MessageCenter
    {
        /// <summary>
        /// A receiver and the message codes it accepts; an empty set accepts every code.
        /// </summary>
        class Receiver
        {
            public ReceiverCallback Callback;
            public HashSet<int> Acceptables;

            public bool Accepts(int id)
            {
                return Acceptables.Count == 0 || Acceptables.Contains(id);
            }
        }

        private readonly IManager mManager;
        private readonly IEvents mEvents;
        private readonly List<Receiver> mReceivers = new List<Receiver>();
        /// <summary>
        /// Ignore counts per message code, so nested AddIgnore/RemoveIgnore pairs balance.
        /// </summary>
        private readonly Dictionary<int, int> mIgnores = new Dictionary<int, int>();
        private readonly Queue<SCMessageBase> mPosted = new Queue<SCMessageBase>();
        private bool mFlushScheduled;
        private bool mStopped;

        /// <summary>
        /// 配信が有効かを取得または設定します。無効の間に送られたメッセージは捨てられます。
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// 配信のたびにプラットフォームのイベントを処理するかを取得または設定します。
        /// </summary>
        public bool NeedDoEvents { get; set; }

        /// <param name="manager">所属するManager</param>
        /// <param name="events">プラットフォームのイベント処理</param>
        public MessageCenter(IManager manager, IEvents events)
        {
            mManager = manager;
            mEvents = events;
        }

        /// <summary>
        /// 受信者を登録します。
        /// </summary>
        /// <param name="callback">受信時に呼ばれるコールバック</param>
        /// <param name="acceptables">受信するメッセージのコード。指定がない場合はすべて。</param>
        public void AddReceiver(ReceiverCallback callback, params int[] acceptables)
        {
            if (callback == null)
            {
                return;
            }
            mReceivers.Add(new Receiver { Callback = callback, Acceptables = new HashSet<int>(acceptables ?? new int[0]) });
        }

        /// <summary>
        /// 受信者の登録を解除します。
        /// </summary>
        public void RemoveReceiver(ReceiverCallback callback)
        {
            mReceivers.RemoveAll(r => r.Callback == callback);
        }

        /// <summary>
        /// 指定のコードのメッセージを無視します。RemoveIgnoreと対で呼びます。
        /// </summary>
        public void AddIgnore(int id)
        {
            mIgnores.TryGetValue(id, out var count);
            mIgnores[id] = count + 1;
        }

        /// <summary>
        /// 指定のコードのメッセージの無視を1段階解除します。
        /// </summary>
        public void RemoveIgnore(int id)
        {
            if (mIgnores.TryGetValue(id, out var count))
            {
                if (count <= 1)
                {
                    mIgnores.Remove(id);
                }
                else
                {
                    mIgnores[id] = count - 1;
                }
            }
        }

        /// <summary>
        /// 指定のコードのメッセージが無視されているかを確認します。
        /// </summary>
        public bool IsIgnored(int id)
        {
            return mIgnores.ContainsKey(id);
        }

        /// <summary>
        /// メッセージをすぐに配信します。
        /// </summary>
        public void Send(SCMessageBase msg)
        {
            if (!CanSend(msg))
            {
                return;
            }
            Deliver(msg);
        }

        /// <summary>
        /// メッセージを後で配信するために溜めます。
        /// </summary>
        public void Post(SCMessageBase msg)
        {
            if (!CanSend(msg))
            {
                return;
            }
            mPosted.Enqueue(msg);
            if (mFlushScheduled)
            {
                return;
            }
            var context = mManager?.UIContext;
            if (context == null)
            {
                // Without a UI context (while the manager is still being built) the queue waits
                // for the next Flush.
                return;
            }
            mFlushScheduled = true;
            context.BeginInvoke(() =>
            {
                mFlushScheduled = false;
                Flush();
            });
        }

        /// <summary>
        /// 溜まっているメッセージをすべて配信します。
        /// </summary>
        public void Flush()
        {
            while (mPosted.Count > 0 && !mStopped)
            {
                Deliver(mPosted.Dequeue());
            }
        }

        /// <summary>
        /// 配信を止め、溜まっているメッセージを捨てます。
        /// </summary>
        public void Stop()
        {
            mStopped = true;
            mPosted.Clear();
        }

        bool CanSend(SCMessageBase msg)
        {
            return msg != null && Enabled && !mStopped && !IsIgnored(msg.Id);
        }

        /// <summary>
        /// A receiver that does not take a bundle of same-group messages gets the bundled object
        /// messages it accepts one by one.
        /// </summary>
        void Deliver(SCMessageBase msg)
        {
            foreach (var r in mReceivers.ToList())
            {
                if (r.Accepts(msg.Id))
                {
                    r.Callback(msg);
                }
                else if (msg is ISCObjectsInSameGroupMessage bundle)
                {
                    foreach (var m in bundle.Messages.Where(m => r.Accepts(m.Id)))
                    {
                        r.Callback(m);
                    }
                }
            }
            if (NeedDoEvents)
            {
                mEvents?.DoEvents();
            }
        }
    }
}
