/*
 * Reads and saves the login username, password and user ID kept on the device.
 */
namespace ModelsMobileCore
{
    public interface ILocalHorizonLoginSettingsReaderWriter
    {
        HorizonLogin GetLocalHorizonLoginSettings();

        void SetLocalHorizonLoginSettings(string username, string password, string userID);
    }
}
