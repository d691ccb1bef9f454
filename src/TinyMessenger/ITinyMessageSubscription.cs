/*
 * A single subscriber, identified by its token, with a check on whether to attempt delivery and a
 * method that delivers the message.
 */
namespace TinyMessenger
{
    public interface ITinyMessageSubscription
    {
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        bool ShouldAttemptDelivery(
            ITinyMessage message);

        void Deliver(
            ITinyMessage message);
    }
}
