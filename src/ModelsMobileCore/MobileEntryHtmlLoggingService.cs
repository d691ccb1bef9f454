/*
 * Encodes the HTML as UTF-8, compresses it through the injected compresser, logs the compressed
 * size and posts the bytes to the inspection's HTML-log URL through the shared static HTTP client,
 * whose status decides the result. The connection check is awaited before any encoding and sits
 * outside the try, so an exception from it reaches the caller. Failures in encoding, compressing
 * or posting are written to the console and give false.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    /// <summary>
    /// Uploads an inspection's entries as HTML, gzip-compressed, when the connection checker says
    /// there is a connection; without one nothing is sent and the result is false.
    /// </summary>
    public class MobileEntryHtmlLoggingService : IMobileEntryHtmlLoggingService
    {
        private IRESTUrls _restUrls;
        private ICompressable _compresser;
        private IInternetConnectionChecker _inetConnChecker;

        public MobileEntryHtmlLoggingService(IRESTUrls restUrls, ICompressable compresser, IInternetConnectionChecker inetConnChecker)
        {
            _restUrls = restUrls;
            _compresser = compresser;
            _inetConnChecker = inetConnChecker;
        }

        public async Task<bool> LogMobileEntriesAsHtmlToRemoteServer(int inspectionID, string entriesAsHtml)
        {
            if (!await _inetConnChecker.InternetConnectionExists())
            {
                return false;
            }
            try
            {
                byte[] compressed;
                // A null string is sent as the compressed form of empty content instead of
                // failing.
                using (var uncompressed = new MemoryStream(Encoding.UTF8.GetBytes(entriesAsHtml ?? string.Empty)))
                {
                    // CompressToStream has to return a MemoryStream, since ToArray copies all of
                    // its content whatever its position; another stream type makes the cast throw,
                    // which the catch turns into false.
                    compressed = ((MemoryStream)_compresser.CompressToStream(uncompressed)).ToArray();
                }
                StaticHtmlTrafficLogger.LogHtmlTraffic("Request LogMobileEntriesAsHtmlToRemoteServer", compressed.Length);
                using (var content = new ByteArrayContent(compressed))
                using (var response = await StaticHttpClient.GetClient().PostAsync(_restUrls.GetMobileEntryHtmlLoggingUrl(inspectionID), content))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("LogMobileEntriesAsHtmlToRemoteServer error:" + ex.Message);
                return false;
            }
        }
    }
}
