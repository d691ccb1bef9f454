/*
 * Sends an inspection's entries as HTML to the remote server and returns a boolean.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IMobileEntryHtmlLoggingService
    {
        Task<bool> LogMobileEntriesAsHtmlToRemoteServer(int inspectionID, string entriesAsHtml);
    }
}
