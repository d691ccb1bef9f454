// Stand-in for the TinyMessenger library (not served by any package registry here): the hub, the
// subscription token, the default proxy and GenericTinyMessage, written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TinyMessenger
{
    /// <summary>
    /// A message with a sender and a content of any type; the base of the project's messages.
    /// </summary>
    public class GenericTinyMessage<TContent> : ITinyMessage
    {
        public object Sender { get; private set; }

        public TContent Content { get; protected set; }

        /// <summary>
        /// Here Sender is held by a plain strong reference and a null sender is accepted; in
        /// TinyMessenger the message base keeps the sender through a weak reference and throws
        /// ArgumentNullException for null.
        /// </summary>
        public GenericTinyMessage(object sender, TContent content)
        {
            Sender = sender;
            Content = content;
        }
    }

    /// <summary>
    /// Identifies one subscription; disposing it ends the subscription.
    /// </summary>
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        private readonly WeakReference _hub;
        private readonly Type _messageType;

        /// <summary>
        /// This stub checks no argument; TinyMessenger's token throws for a null hub and for a
        /// message type that does not implement ITinyMessage.
        /// </summary>
        public TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            _hub = new WeakReference(hub);
            _messageType = messageType;
        }

        public void Dispose()
        {
            // In this stub, disposing unsubscribes only when the hub is a TinyMessengerHub,
            // through a direct call; TinyMessenger calls the generic Unsubscribe through
            // reflection on any ITinyMessengerHub.
            var hub = _hub.Target as TinyMessengerHub;
            if (hub != null)
                hub.Unsubscribe(this, _messageType);
        }
    }

    /// <summary>
    /// Delivers on the thread that publishes.
    /// </summary>
    public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
    {
        public static DefaultTinyMessageProxy Instance { get; } = new DefaultTinyMessageProxy();

        public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription)
        {
            subscription.Deliver(message);
        }
    }

    public class TinyMessengerHub : ITinyMessengerHub
    {
        private class Subscription<TMessage> : ITinyMessageSubscription where TMessage : class, ITinyMessage
        {
            private readonly object _strongAction;
            private readonly WeakReference _weakAction;
            private readonly Func<TMessage, bool> _filter;

            public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> action, Func<TMessage, bool> filter, bool strong)
            {
                SubscriptionToken = token;
                _filter = filter;
                if (strong)
                    _strongAction = action;
                else
                    _weakAction = new WeakReference(action);
            }

            public TinyMessageSubscriptionToken SubscriptionToken { get; private set; }

            private Action<TMessage> Action
            {
                get { return (Action<TMessage>)(_strongAction ?? _weakAction.Target); }
            }

            public bool ShouldAttemptDelivery(ITinyMessage message)
            {
                var typed = message as TMessage;
                return typed != null && Action != null && _filter(typed);
            }

            public void Deliver(ITinyMessage message)
            {
                var action = Action;
                if (action != null && message is TMessage)
                    action((TMessage)message);
            }
        }

        private class Entry
        {
            public Type MessageType;
            public ITinyMessageSubscription Subscription;
            public ITinyMessageProxy Proxy;
        }

        private readonly object _lock = new object();
        private readonly List<Entry> _entries = new List<Entry>();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, m => true, true, DefaultTinyMessageProxy.Instance);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, m => true, true, proxy);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, m => true, useStrongReferences, DefaultTinyMessageProxy.Instance);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, m => true, useStrongReferences, proxy);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, messageFilter, true, DefaultTinyMessageProxy.Instance);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, messageFilter, true, proxy);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, messageFilter, useStrongReferences, DefaultTinyMessageProxy.Instance);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException("deliveryAction");
            if (messageFilter == null)
                throw new ArgumentNullException("messageFilter");
            if (proxy == null)
                throw new ArgumentNullException("proxy");
            var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
            lock (_lock)
            {
                _entries.Add(new Entry
                {
                    MessageType = typeof(TMessage),
                    Subscription = new Subscription<TMessage>(token, deliveryAction, messageFilter, useStrongReferences),
                    Proxy = proxy
                });
            }
            return token;
        }

        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            Unsubscribe(subscriptionToken, typeof(TMessage));
        }

        internal void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken, Type messageType)
        {
            if (subscriptionToken == null)
                throw new ArgumentNullException("subscriptionToken");
            lock (_lock)
            {
                _entries.RemoveAll(e => e.MessageType == messageType && e.Subscription.SubscriptionToken == subscriptionToken);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null)
                throw new ArgumentNullException("message");
            List<Entry> targets;
            lock (_lock)
            {
                targets = _entries.Where(e => e.Subscription.ShouldAttemptDelivery(message)).ToList();
            }
            // A delivery action that throws ends Publish here and leaves the remaining targets
            // undelivered; TinyMessenger catches the exception of each delivery and goes on to the
            // next subscriber.
            foreach (var entry in targets)
                entry.Proxy.Deliver(message, entry.Subscription);
        }

        public void PublishAsync<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            PublishAsync(message, null);
        }

        public void PublishAsync<TMessage>(TMessage message, AsyncCallback callback) where TMessage : class, ITinyMessage
        {
            var task = Task.Run(() => Publish(message));
            if (callback != null)
                task.ContinueWith(t => callback(t));
        }
    }
}
