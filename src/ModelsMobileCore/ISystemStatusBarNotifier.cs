/*
 * Shows a status-bar notification with a title, message and icon, or cancels it.
 */
namespace ModelsMobileCore
{
    public interface ISystemStatusBarNotifier
    {
        void ShowStatusNotificationMessage(string title, string message, int iconResourceID, string localClassName);

        void CancelNotificationMessage();
    }
}
