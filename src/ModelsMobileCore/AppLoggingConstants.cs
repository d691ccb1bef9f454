/*
 * Lists the event names the app logs, as an enum nested in a static class, so code names them as
 * AppLoggingConstants.HorizonMobileAppEvents.
 */
namespace ModelsMobileCore
{
    public static class AppLoggingConstants
    {
        /// <summary>
        /// The named events the app logs.
        /// </summary>
        public enum HorizonMobileAppEvents
        {
            /// <summary>
            /// No member has an explicit value, so each is numbered from 0 in the order written;
            /// inserting or reordering members changes their numbers.
            /// </summary>
            AutoSync,
            ChangeUser,
            DownloadPreviewPdf,
            DownloadWorkOrder,
            FullSync,
            GetTemplates,
            GoToSearch,
            GoToSpeedWrite,
            PayInvoice,
            PushSync,
            SetTitlePagePhoto,
            TurnAutoSyncOff,
            TurnAutoSyncOn,
            UseVoiceSearch
        }
    }
}
