// Stand-in for the MvvmCross Messenger plugin (not served here), written from its callers in RenveLor.Core:
// only the members they use.
using System.Reflection;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// A message published through the messenger.
    /// </summary>
    public abstract class MvxMessage
    {
        /// <summary>
        /// Makes a message sent by sender.
        /// </summary>
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        /// <summary>
        /// The object that published the message.
        /// </summary>
        public object Sender { get; private set; }
    }

    /// <summary>
    /// Identifies one subscription, for Unsubscribe.
    /// </summary>
    public sealed class MvxSubscriptionToken
    {
        internal MvxSubscriptionToken(object target, MethodInfo method)
        {
            // A subscriber object is held weakly, so subscribing does not keep it alive; a static
            // method has no target.
            Target = target == null ? null : new WeakReference(target);
            Method = method;
        }

        internal WeakReference Target { get; }

        internal MethodInfo Method { get; }
    }

    /// <summary>
    /// Delivers published messages to the subscribers of their type.
    /// </summary>
    public interface IMvxMessenger
    {
        /// <summary>
        /// Subscribes the action to messages of type TMessage. The action's object is held weakly:
        /// once it is collected, nothing more is delivered.
        /// </summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        /// <summary>
        /// Ends the subscription the token stands for.
        /// </summary>
        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;

        /// <summary>
        /// Delivers the message, on the calling thread, to every live subscriber of its type.
        /// </summary>
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// The messenger.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, List<MvxSubscriptionToken>> subscriptions = new Dictionary<Type, List<MvxSubscriptionToken>>();

        /// <inheritdoc/>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken(deliveryAction.Target, deliveryAction.Method);
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    subscriptions[typeof(TMessage)] = list = new List<MvxSubscriptionToken>();
                }
                list.Add(token);
            }
            return token;
        }

        /// <inheritdoc/>
        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            lock (subscriptions)
            {
                if (subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    list.Remove(mvxSubscriptionId);
                }
            }
        }

        /// <inheritdoc/>
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            var deliveries = new List<(object Target, MethodInfo Method)>();
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(message.GetType(), out var list))
                {
                    return;
                }
                // Subscriptions whose object has been collected are dropped here.
                list.RemoveAll(token => token.Target != null && !token.Target.IsAlive);
                foreach (var token in list)
                {
                    var target = token.Target?.Target;
                    if (token.Target == null || target != null)
                    {
                        deliveries.Add((target, token.Method));
                    }
                }
            }
            foreach (var (target, method) in deliveries)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { message }, null);
            }
        }
    }
}
