/*
 * Each address is a fixed path pasted onto the base URL with string.Format, so every method
 * depends on the base the constructor settles. The base is read once per instance, so a later
 * change to the environment variable affects only instances created afterwards. Guid, int, bool
 * and enum values are inserted by their ToString; only text arguments go through Esc.
 */
using System;

namespace ModelsMobileCore
{
    /// <summary>
    /// Builds the server URLs on the base URL read from the setting HORIZON_SERVER_URL (an
    /// environment variable) when the instance is created; without it the base is
    /// DEFAULT_BASE_URL. Text values go into the query string escaped.
    /// </summary>
    public class RESTUrls : IRESTUrls
    {
        public const string BASE_URL_SETTING = "HORIZON_SERVER_URL";
        public const string DEFAULT_BASE_URL = "http://127.0.0.1:5080/";

        private string _baseUrl;

        public RESTUrls()
        {
            // A missing, empty or whitespace-only value falls back to the default.
            _baseUrl = Environment.GetEnvironmentVariable(BASE_URL_SETTING);
            if (string.IsNullOrWhiteSpace(_baseUrl))
            {
                _baseUrl = DEFAULT_BASE_URL;
            }
            // Makes sure the base ends with a slash so the formats can append paths directly: a
            // value ending in ':5080' becomes ':5080/', and GetWarmUpUrl then gives
            // ':5080/api/warmup' and not ':5080api/warmup'.
            if (!_baseUrl.EndsWith("/"))
            {
                _baseUrl += "/";
            }
        }

        /// <summary>
        /// Percent-encodes a query value, so 'a b&amp;c' becomes 'a%20b%26c' and cannot split into
        /// another parameter; null becomes the empty string, so the parameter is still sent, with
        /// no value.
        /// </summary>
        private static string Esc(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// The Guid is written in its default form of hyphen-separated lowercase hex groups, which
        /// needs no escaping in a path.
        /// </summary>
        public string GetRESTurl_GetAllCategories(Guid userID)
        {
            return string.Format("{0}api/users/{1}/categories", _baseUrl, userID);
        }

        public string GetReportPreviewUrl(int inspectionID, Guid userID)
        {
            return string.Format("{0}reports/{1}/preview?userID={2}", _baseUrl, inspectionID, userID);
        }

        public string GetWorkOrderPreviewUrl(int inspectionID, Guid userID)
        {
            return string.Format("{0}reports/{1}/workorder?userID={2}", _baseUrl, inspectionID, userID);
        }

        public string GetTemplateListUrl(Guid userID)
        {
            return string.Format("{0}api/users/{1}/templates", _baseUrl, userID);
        }

        public string GetTemplateApplyUrl(Guid userID, int targetInspectionID, int templateID)
        {
            return string.Format("{0}api/users/{1}/inspections/{2}/templates/{3}/apply", _baseUrl, userID, targetInspectionID, templateID);
        }

        public string GetUserAttributesGetUrl(Guid userID)
        {
            return string.Format("{0}api/users/{1}/attributes", _baseUrl, userID);
        }

        public string GetUnboundPhotosUrl()
        {
            return string.Format("{0}api/unboundphotos", _baseUrl);
        }

        public string GetNonGoogleWorkOrderPreviewUrl(int inspectionID, Guid userID)
        {
            return string.Format("{0}reports/{1}/workorder.pdf?userID={2}", _baseUrl, inspectionID, userID);
        }

        public string GetNonGoogleReportPreviewUrl(int inspectionID, Guid userID, bool useCompanyPDFSettings)
        {
            // The bool is written by its ToString, so the query holds 'True' or 'False' with a
            // capital first letter.
            return string.Format("{0}reports/{1}/preview.pdf?userID={2}&useCompanyPDFSettings={3}", _baseUrl, inspectionID, userID, useCompanyPDFSettings);
        }

        public string GetRESTurl_SyncSimpleV1(SyncMode synchMode)
        {
            // The path segment is the enum member's name lowercased with the invariant culture, so
            // it does not depend on the device's culture.
            return string.Format("{0}api/sync/{1}", _baseUrl, synchMode.ToString().ToLowerInvariant());
        }

        public string GetAutoCompleteUserNotesUrl(Guid userID)
        {
            return string.Format("{0}api/users/{1}/autocompletenotes", _baseUrl, userID);
        }

        public string GetNodesExpandedUrl(Guid userID)
        {
            return string.Format("{0}api/users/{1}/nodesexpanded", _baseUrl, userID);
        }

        public string GetMobileEntryHtmlLoggingUrl(int inspectionID)
        {
            return string.Format("{0}api/inspections/{1}/htmllog", _baseUrl, inspectionID);
        }

        public string GetWarmUpUrl()
        {
            return string.Format("{0}api/warmup", _baseUrl);
        }

        public string GetSetTitlePageFunctionUrl(int inspectionID)
        {
            return string.Format("{0}api/inspections/{1}/titlepagephoto", _baseUrl, inspectionID);
        }

        public string GetAllInspectionsForListUrl(Guid userID)
        {
            return string.Format("{0}api/users/{1}/inspections", _baseUrl, userID);
        }

        /// <summary>
        /// Each text argument is escaped separately, so an '&amp;', '=' or '#' inside a name or
        /// address stays part of its own value; the inspection ID goes in unescaped as a number.
        /// </summary>
        public string GetPayInvoiceFunctionUrl(int inspectionID, string cc, string expiryMonthYear, string name, string address, string zip, string cvv)
        {
            return string.Format("{0}api/inspections/{1}/invoice/pay?cc={2}&expiry={3}&name={4}&address={5}&zip={6}&cvv={7}",
                _baseUrl, inspectionID, Esc(cc), Esc(expiryMonthYear), Esc(name), Esc(address), Esc(zip), Esc(cvv));
        }

        public string GetGetInvoiceInfoUrl(Guid userID, int inspectionID)
        {
            return string.Format("{0}api/users/{1}/inspections/{2}/invoice", _baseUrl, userID, inspectionID);
        }

        public string GetRequiredItemsUrl(Guid userID)
        {
            return string.Format("{0}api/users/{1}/requireditems", _baseUrl, userID);
        }

        public string GetHorizonLoginUrl(string username, string password)
        {
            // Both values are escaped, so characters such as '&', '+' or '#' in a password reach
            // the server as part of the password and do not end the parameter.
            return string.Format("{0}api/login?username={1}&password={2}", _baseUrl, Esc(username), Esc(password));
        }
    }
}
