namespace ModelsMobileCore
{
    /// <summary>
    /// Opens the connection to the server ahead of the first real call. Blocks until the server
    /// answers; a failure throws to the caller.
    /// </summary>
    public static class StaticWarmupConnection
    {
        public static void Warmup(IRESTUrls restUrls)
        {
            StaticHttpClient.GetClient().GetStringAsync(restUrls.GetWarmUpUrl()).GetAwaiter().GetResult();
        }
    }
}
