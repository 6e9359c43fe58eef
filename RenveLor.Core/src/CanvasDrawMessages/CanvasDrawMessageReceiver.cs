/*
 * Lets a caller register message callbacks with a ScanCanvas Manager's MessageCenter, then remove
 * all of them with one Dispose call. Each Add method wraps the caller's delegate in a new
 * ReceiverCallback. It registers that wrapper with MessageCenter.AddReceiver along with the
 * accepted message ids, and keeps the wrapper in a list. Dispose walks that list and passes each
 * wrapper to RemoveReceiver. The sender's string form, cut down to its last dot-separated segment,
 * labels the debug lines written through DebugManager.
 */
using TORMENEX.Core.Utils.DebugManager;
using RenveLor.Core.Utils;
using ScanCanvas;
using ScanCanvas.Messages;
using System;
using System.Collections.Generic;

namespace RenveLor.Core.CanvasDrawMessages
{
    public class CanvasDrawMessageReceiver : IDisposable
    {
        ScanCanvas.Manager scanCanvasManager;
        private string sender;

        List<ReceiverCallback> messageReceiverCallbackList = new List<ReceiverCallback>();

        public CanvasDrawMessageReceiver(Manager manager,object sender) {
            this.scanCanvasManager = manager;
            // Takes the sender's ToString text and keeps only the part after the last dot, so a
            // value of "A.B.MyView" is stored as "MyView". A null sender throws here.
            this.sender = GetClassNameWithoutNameSpace(sender.ToString());
        }

        /// <summary>
        /// A name with no dot comes back unchanged, because Split then returns one element.
        /// </summary>
        private string GetClassNameWithoutNameSpace(string className) {
            string[] names = className.Split('.');
            return names[names.Length - 1];
        }

        private string header = "ReceiveMessage";
        /// <summary>
        /// SCObjectMessage_Baseの情報を出力する
        /// </summary>
        private void DebugWriteLine<T>(T value)
        {
          
            var sender = this.sender;
            // The type name of T is shortened the same way as the sender, for use as the label of
            // the debug line.
            var type = GetClassNameWithoutNameSpace(typeof(T).ToString());

            //SCObjectMessage_Base情報の出力
            if (value is SCObjectMessage_Base)
            {
                // Only SCObjectMessage_Base values add the DebugUtil details as a fourth argument.
                // Every other value writes just the header, sender and type.
                var scObj = DebugUtil.GetSCObjectMessage_Base(value as SCObjectMessage_Base);
                DebugManager.Instance.WriteLineWithSeparator(header, sender, type, scObj);
                return;
            }

            DebugManager.Instance.WriteLineWithSeparator(header, sender, type);
        }

        private void DebugWriteLine(string comment)
        {
            var sender = this.sender;
            DebugManager.Instance.WriteLineWithSeparator(header, sender, comment);
        }


        /// <summary>
        /// Actionの引数の型がSCMessageBaseを継承しているかどうかチェックする
        /// </summary>
        public void AddReceiverWithValidation<T>(Action<T> receiverCallBack, int acceptable) where T : SCMessageBase{
            // The wrapper casts with "as", so a message that is not a T reaches the callback as
            // null rather than throwing.
            ReceiverCallback receiverCallback = new ReceiverCallback((msg) => 
            {
                receiverCallBack(msg as T);

            });
            this.scanCanvasManager.MessageCenter.AddReceiver(receiverCallback,acceptable);
            // The wrapper is kept, not the caller's delegate, because the wrapper is the instance
            // that was registered and must later be passed to RemoveReceiver.
            this.messageReceiverCallbackList.Add(receiverCallback);
        }

        public void AddReceiverWithoutValidation(ReceiverCallback receiverCallBack, params int[] acceptables)
        {

            // The null-conditional call means a null callback can still be registered and simply
            // does nothing when a message arrives.
            ReceiverCallback rc = new ReceiverCallback(msg => { receiverCallBack?.Invoke(msg); ; });

            this.scanCanvasManager.MessageCenter.AddReceiver(rc, acceptables);
            this.messageReceiverCallbackList.Add(rc);
        }

        public void Dispose()
        {
            // Removes every wrapper registered through either Add method on this instance.
            foreach (ReceiverCallback messageCallBack in this.messageReceiverCallbackList)
            {
                this.scanCanvasManager.MessageCenter.RemoveReceiver(messageCallBack);
            }
        }
    }
}
