using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    /// <summary>
    /// Invoice info and payment of an inspection's invoice. Every call carries basic auth from
    /// UsernameForBasicAuth and PasswordForBasicAuth; the app puts the current user ID in the
    /// password, and that ID also names the user in the invoice info URL.
    /// </summary>
    public class HorizonMobileInvoicePaymentService : IHorizonMobileInvoicePaymentService
    {
        private IRESTUrls _restUrls;
        private IHorizonSerializable _serializer;

        public HorizonMobileInvoicePaymentService(IRESTUrls restUrls, IHorizonSerializable serializer)
        {
            _restUrls = restUrls;
            _serializer = serializer;
        }

        public string UsernameForBasicAuth { get; set; }
        public string PasswordForBasicAuth { get; set; }

        private HttpRequestMessage CreateRequest(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", UsernameForBasicAuth, PasswordForBasicAuth)));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            return request;
        }

        /// <summary>
        /// Null when the server has no invoice for the inspection or refuses the credentials.
        /// </summary>
        public async Task<InvoiceInfo> GetInvoiceInfo(int inspectionID)
        {
            Guid userID;
            Guid.TryParse(PasswordForBasicAuth, out userID);
            using (var request = CreateRequest(HttpMethod.Get, _restUrls.GetGetInvoiceInfoUrl(userID, inspectionID)))
            using (var response = await StaticHttpClient.GetClient().SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                return _serializer.Deserialize<InvoiceInfo>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Returns the server's answer text as it is, approved or declined.
        /// </summary>
        public async Task<string> PayInvoice(int inspectionID, string cc, string expiryMonthYear, string name, string address, string zip, string cvv)
        {
            using (var request = CreateRequest(HttpMethod.Post, _restUrls.GetPayInvoiceFunctionUrl(inspectionID, cc, expiryMonthYear, name, address, zip, cvv)))
            using (var response = await StaticHttpClient.GetClient().SendAsync(request))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
