using System.Threading.Tasks;

namespace ModelsMobileCore
{
    /// <summary>
    /// GETs through the one shared StaticHttpClient; a status other than success throws
    /// HttpRequestException.
    /// </summary>
    public class HttpUtil : IHttpUtil
    {
        public Task<string> HttpGet(string url)
        {
            return StaticHttpClient.GetClient().GetStringAsync(url);
        }
    }
}
