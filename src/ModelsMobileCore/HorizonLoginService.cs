/*
 * Logs a user in by putting the username and password into the GET URL that IRESTUrls builds, then
 * reading the answer as a HorizonLoginResult. It also reads and writes the login saved on the
 * device through the config store. The two sides are separate: LoginRemoteAsync writes nothing to
 * the store, so the login is saved only when SetLocalHorizonLoginSettings is called. The user ID
 * is saved and read back as text.
 */
using System;
using System.Threading.Tasks;
using TinyMessenger;

namespace ModelsMobileCore
{
    /// <summary>
    /// Remote login against the server, and the login saved on the device under the ConfigKeys
    /// names.
    /// </summary>
    public class HorizonLoginService : ILoginService, ILocalHorizonLoginSettingsReaderWriter
    {
        private ITinyMessengerHub _messageHub;
        private IAppConfigStringReaderWriter _configReaderWriter;
        private IRESTUrls _restUrls;
        private IHorizonSerializable _serializer;
        private IHardwareInfoGetter _hardwareInfo;

        public HorizonLoginService(ITinyMessengerHub messageHub, IAppConfigStringReaderWriter configReaderWriter, IRESTUrls restUrls, IHorizonSerializable serializer, IHardwareInfoGetter hardwareInfo)
        {
            _messageHub = messageHub;
            _configReaderWriter = configReaderWriter;
            _restUrls = restUrls;
            _serializer = serializer;
            _hardwareInfo = hardwareInfo;
        }

        /// <summary>
        /// A failed call (no answer, an error status or an unreadable answer) is a failed login.
        /// </summary>
        public async Task<HorizonLoginResult> LoginRemoteAsync(string username, string password)
        {
            try
            {
                // GetStringAsync throws on a status other than success, so an error status goes to
                // the catch below and counts as a failed login, like network and parse errors.
                string response = await StaticHttpClient.GetClient().GetStringAsync(_restUrls.GetHorizonLoginUrl(username, password));
                StaticHtmlTrafficLogger.LogHtmlTraffic("Response LoginRemoteAsync", response.Length);
                var result = _serializer.Deserialize<HorizonLoginResult>(response);
                // A body that deserializes to null does not return here; it falls through to the
                // failure result below.
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("LoginRemoteAsync error:" + ex.Message);
            }
            // Every failure path ends here, so callers get a result object and never null: Success
            // is false and UserID is default(Guid).
            return new HorizonLoginResult() { Success = false, UserID = default(Guid) };
        }

        /// <summary>
        /// Nothing saved reads as an empty username and password and default(Guid) as the user ID.
        /// </summary>
        public HorizonLogin GetLocalHorizonLoginSettings()
        {
            // An empty or null saved ID is replaced by default(Guid) as text; any other text is
            // returned as saved, whether or not it parses as a Guid.
            var userID = _configReaderWriter.ReadConfigString(ConfigKeys.SHAREDPREF_USERID);
            return new HorizonLogin()
            {
                Username = _configReaderWriter.ReadConfigString(ConfigKeys.SHAREDPREF_USERNAME) ?? string.Empty,
                Password = _configReaderWriter.ReadConfigString(ConfigKeys.SHAREDPREF_PASSWORD) ?? string.Empty,
                UserID = string.IsNullOrEmpty(userID) ? default(Guid).ToString() : userID
            };
        }

        /// <summary>
        /// The three values go to the store in this order, as given, with no checks on empty or
        /// null input.
        /// </summary>
        public void SetLocalHorizonLoginSettings(string username, string password, string userID)
        {
            _configReaderWriter.WriteConfigString(ConfigKeys.SHAREDPREF_USERNAME, username);
            _configReaderWriter.WriteConfigString(ConfigKeys.SHAREDPREF_PASSWORD, password);
            _configReaderWriter.WriteConfigString(ConfigKeys.SHAREDPREF_USERID, userID);
        }
    }
}
