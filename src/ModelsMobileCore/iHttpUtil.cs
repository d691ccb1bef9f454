/*
 * Runs an asynchronous HTTP GET on a URL and returns the response as a string.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IHttpUtil
    {
        Task<string> HttpGet(string url);
    }
}
