/*
 * Wraps an MvvmCross messenger subscription for messages of type T. The constructor stores the
 * callback and subscribes, each received message goes to that callback, and the finalizer
 * unsubscribes with the kept token. Subclasses may override the handler.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;

namespace RenveLor.Core.MvxMessages
{
    public class MvxMessageReceiver<T> where T : MvxMessage
    {
        MvxSubscriptionToken token;

        Action<T> ActionOnReceiveMessage;

        public MvxMessageReceiver(Action<T> actionOnReceiveMessage)
        {
            ActionOnReceiveMessage = actionOnReceiveMessage;
            token = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<T>(ReceiveMessageHandler);
        }


        protected virtual void ReceiveMessageHandler(T message)
        {
            ActionOnReceiveMessage?.Invoke(message);
        }

        ~MvxMessageReceiver()
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Unsubscribe<T>(token);
        }
    }
}
