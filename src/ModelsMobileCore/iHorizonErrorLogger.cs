/*
 * Logs exceptions with a custom message and reads the error log back from disk.
 */
namespace ModelsMobileCore
{
    public interface IHorizonErrorLogger
    {
        void LogException(string customMessage, string errorMessage, string stackTrace);
        HorizonErrorLog GetFromDisk();
        string ERRORLOGFILENAME { get; }
    }
}
