/*
 * Publish-subscribe hub contract. Subscribe registers a handler for one message type and returns a
 * token, and Unsubscribe removes the subscription by that token. Publish and PublishAsync send a
 * message of a given type.
 */
using System;

namespace TinyMessenger
{
    public interface ITinyMessengerHub
    {
        /// <summary>
        /// The overloads combine three optional settings: a delivery proxy, a message filter, and
        /// whether the handler is held by a strong reference.
        /// </summary>
        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// useStrongReferences states whether the handler is held by a strong reference.
        /// </summary>
        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction,
            bool useStrongReferences)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction,
            bool useStrongReferences, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// messageFilter is a predicate over the typed message, taking the message and returning a
        /// bool.
        /// </summary>
        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction,
            Func<TMessage, bool> messageFilter)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction,
            Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction,
            Func<TMessage, bool> messageFilter,
            bool useStrongReferences)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(
            Action<TMessage> deliveryAction,
            Func<TMessage, bool> messageFilter,
            bool useStrongReferences, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// Needs the message type argument as well as the token.
        /// </summary>
        void Unsubscribe<TMessage>(
            TinyMessageSubscriptionToken subscriptionToken)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// Both publish methods return void, so neither reports a delivery result to the caller.
        /// </summary>
        void Publish<TMessage>(
            TMessage message)
            where TMessage : class, ITinyMessage;

        void PublishAsync<TMessage>(
            TMessage message)
            where TMessage : class, ITinyMessage;

        /// <summary>
        /// This overload adds an AsyncCallback, the standard .NET callback for asynchronous
        /// completion.
        /// </summary>
        void PublishAsync<TMessage>(
            TMessage message,
            AsyncCallback callback)
            where TMessage : class, ITinyMessage;
    }
}
