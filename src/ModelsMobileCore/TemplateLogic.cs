using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TinyMessenger;

namespace ModelsMobileCore
{
    /// <summary>
    /// The user's templates, and applying one to an inspection on the server.
    /// </summary>
    public class TemplateLogic
    {
        private ITinyMessengerHub _messageHub;
        private IHttpUtil _httpUtil;
        private IHorizonSerializable _serializer;
        private IRESTUrls _restUrls;

        public TemplateLogic(ITinyMessengerHub messageHub, IHttpUtil httpUtil, IHorizonSerializable serializer, IRESTUrls restUrls)
        {
            _messageHub = messageHub;
            _httpUtil = httpUtil;
            _serializer = serializer;
            _restUrls = restUrls;
        }

        /// <summary>
        /// Downloads on the pool and publishes a JSONTemplateListMessage; a failed download
        /// publishes a package with no templates.
        /// </summary>
        public void GetAllTemplatesUserIDAsync(Guid userID)
        {
            Task.Run(async () =>
            {
                var package = new JSONTemplatePackage() { Templates = new List<JSONTemplate>() };
                try
                {
                    string response = await _httpUtil.HttpGet(_restUrls.GetTemplateListUrl(userID));
                    StaticHtmlTrafficLogger.LogHtmlTraffic("Response GetAllTemplatesUserIDAsync", response.Length);
                    package.Templates = _serializer.Deserialize<JSONTemplatePackage>(response).Templates ?? package.Templates;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("GetAllTemplatesUserIDAsync error:" + ex.Message);
                }
                _messageHub.Publish(new JSONTemplateListMessage(this, package));
            });
        }

        /// <summary>
        /// The server adds the template's items to the inspection and answers how many; they reach
        /// the device with the next full sync. An unreachable server or an error status throws.
        /// </summary>
        public async Task<int> ApplyTemplateAsync(Guid userID, int targetInspectionID, int templateID)
        {
            using (var response = await StaticHttpClient.GetClient().PostAsync(_restUrls.GetTemplateApplyUrl(userID, targetInspectionID, templateID), null))
            {
                response.EnsureSuccessStatusCode();
                return _serializer.Deserialize<int>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
