/*
 * Sends a JSONSyncPackage to the server and reports the result only through the message hub; the
 * task itself returns nothing. The body is the serializer's text of the package, posted as UTF-8
 * JSON to the URL that IRESTUrls picks for the SyncMode. Each call ends by publishing either a
 * failure message with text or a package message carrying the deserialized answer.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ModelsMobileCoreProtobuf;
using TinyMessenger;

namespace ModelsMobileCore
{
    /// <summary>
    /// Posts the package to the sync URL of the mode and publishes the package the server answers
    /// as a JSONSyncPackageMessage, or the reason of a failure as a SyncUploadFailedMessage. The
    /// returned task ends after the message is published.
    /// </summary>
    public class JSONSyncPackageService : IJSONSyncPackageService
    {
        private ITinyMessengerHub _messageHub;
        private IRESTUrls _restUrls;
        private IHorizonSerializable _serializer;

        public JSONSyncPackageService(ITinyMessengerHub messageHub, IRESTUrls restUrls, IHorizonSerializable serializer)
        {
            _messageHub = messageHub;
            _restUrls = restUrls;
            _serializer = serializer;
        }

        public async Task SyncToRemoteServer(JSONSyncPackage package, SyncMode syncMode)
        {
            JSONSyncPackage result;
            try
            {
                string body = _serializer.Serialize(package);
                StaticHtmlTrafficLogger.LogHtmlTraffic("Request SyncToRemoteServer", body.Length);
                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (var response = await StaticHttpClient.GetClient().PostAsync(_restUrls.GetRESTurl_SyncSimpleV1(syncMode), content))
                {
                    string answer = await response.Content.ReadAsStringAsync();
                    // The body is read before the status is checked so an error body can go into
                    // the failure text. For example, status 500 with body oops gives "500 oops",
                    // and status 500 with an empty body gives "500 " trimmed to "500".
                    if (!response.IsSuccessStatusCode)
                    {
                        _messageHub.Publish(new SyncUploadFailedMessage(this, string.Format("{0} {1}", (int)response.StatusCode, answer).Trim()));
                        return;
                    }
                    StaticHtmlTrafficLogger.LogHtmlTraffic("Response SyncToRemoteServer", answer.Length);
                    // If the answer deserializes to null, the success message below is still
                    // published and carries null.
                    result = _serializer.Deserialize<JSONSyncPackage>(answer);
                }
            }
            catch (Exception ex)
            {
                // Serialization, network and parse exceptions all end here, and the message
                // carries only the exception's text.
                _messageHub.Publish(new SyncUploadFailedMessage(this, ex.Message));
                return;
            }
            // This publish is outside the try, so if it throws, the exception is not reported as a
            // sync failure; it faults the returned task instead.
            _messageHub.Publish(new JSONSyncPackageMessage(this, result));
        }
    }
}
