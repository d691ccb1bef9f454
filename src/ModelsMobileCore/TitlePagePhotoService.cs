/*
 * Labels the photo bytes as image/jpeg, logs their length and posts them to the inspection's
 * title-page URL through the shared static HTTP client. Any 2xx status gives true; exceptions are
 * printed to the console and give false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    /// <summary>
    /// Uploads the JPEG bytes of an inspection's title page photo.
    /// </summary>
    public class TitlePagePhotoService : ITitlePagePhotoService
    {
        private IRESTUrls _restUrls;
        private IHorizonSerializable _serializer;

        public TitlePagePhotoService(IRESTUrls restUrls, IHorizonSerializable serializer)
        {
            _restUrls = restUrls;
            _serializer = serializer;
        }

        /// <summary>
        /// False when the server answers an error or cannot be reached.
        /// </summary>
        public async Task<bool> SetTitlePagePhoto(byte[] photo, int inspectionID)
        {
            try
            {
                // A null photo makes the ByteArrayContent constructor throw before anything is
                // logged, so the result is false; the bytes are not checked to be JPEG.
                using (var content = new ByteArrayContent(photo))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                    StaticHtmlTrafficLogger.LogHtmlTraffic("Request SetTitlePagePhoto", photo.Length);
                    using (var response = await StaticHttpClient.GetClient().PostAsync(_restUrls.GetSetTitlePageFunctionUrl(inspectionID), content))
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SetTitlePagePhoto error:" + ex.Message);
                return false;
            }
        }
    }
}
