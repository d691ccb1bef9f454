/*
 * Keeps one shared HttpClient with an 80-second timeout, which GetClient returns to every caller.
 */
using System;
using System.Net.Http;

namespace ModelsMobileCore
{
    public static class StaticHttpClient
    {
private static HttpClient Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(80) };

        public static HttpClient GetClient()
        {
            return Client;
        }
    }
}
