namespace TinyMessenger
{
    /// <summary>
    /// Basic interface for a TinyMessage
    /// </summary>
    public interface ITinyMessage
    {
        /// <summary>
        /// Sender of the message, or null if not supported by the message implementation.
        /// </summary>
        object Sender { get; }
    }
}
