/*
 * Lets a delivery be redirected, as the Activity proxy does by moving it onto the UI thread.
 */
namespace TinyMessenger
{
    public interface ITinyMessageProxy
    {
        void Deliver(
            ITinyMessage message,
            ITinyMessageSubscription subscription);
    }
}
