using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using HorizonServer;
using ModelsMobileCore;
using TinyMessenger;
using Xunit;

namespace HorizonMobile.Tests.Helpers
{
    /// <summary>
    /// The server replacement (stubs/HorizonServer), started once per test run in this process on
    /// a free loopback port; HORIZON_SERVER_URL points at it, so every RESTUrls made afterwards
    /// calls it. Tests that use it join the collection ServerFixture.Collection, which runs them
    /// one at a time. Seed figures the tests use are the constants below.
    /// </summary>
    public class ServerFixture
    {
        public const string Collection = "Server";
        public static readonly Guid User1ID = new Guid("11111111-1111-1111-1111-111111111111");
        public static readonly Guid User2ID = new Guid("22222222-2222-2222-2222-222222222222");
        public const string User1Name = "inspector1", User1Password = "horizon1";
        public const string User2Name = "inspector2", User2Password = "horizon2";

        private static readonly Lazy<string> _baseUrl = new Lazy<string>(Start);
        private static readonly HttpClient _client = new HttpClient();

        public ServerFixture()
        {
            BaseUrl = _baseUrl.Value;
        }

        /// <summary>
        /// Ends with "/", e.g. http://127.0.0.1:41234/.
        /// </summary>
        public string BaseUrl { get; private set; }

        private static string Start()
        {
            var app = ServerHost.Create(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            var url = app.Urls.First().TrimEnd('/') + "/";
            Environment.SetEnvironmentVariable(RESTUrls.BASE_URL_SETTING, url);
            return url;
        }

        /// <summary>
        /// Puts the server back to its seed (and payments back to declined).
        /// </summary>
        public void Reset()
        {
            Post("test/reset");
        }

        /// <summary>
        /// The billing stand-in declines until this turns approval on.
        /// </summary>
        public void SetPaymentApproval(bool approve)
        {
            Post("test/billing?approve=" + approve.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// What the server answers at the path (relative to BaseUrl); null for 404.
        /// </summary>
        public byte[] GetBytes(string path)
        {
            using (var response = _client.GetAsync(BaseUrl + path).GetAwaiter().GetResult())
            {
                return response.StatusCode == HttpStatusCode.NotFound ? null : response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
        }

        private void Post(string path)
        {
            using (var response = _client.PostAsync(BaseUrl + path, null).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// A RESTUrls whose base is a loopback port nothing listens on.
        /// </summary>
        public static RESTUrls UnreachableRESTUrls()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var serverUrl = Environment.GetEnvironmentVariable(RESTUrls.BASE_URL_SETTING);
            try
            {
                Environment.SetEnvironmentVariable(RESTUrls.BASE_URL_SETTING, "http://127.0.0.1:" + port + "/");
                return new RESTUrls();
            }
            finally
            {
                Environment.SetEnvironmentVariable(RESTUrls.BASE_URL_SETTING, serverUrl);
            }
        }

        /// <summary>
        /// The next message of type T published on the hub (subscribe before the call that
        /// publishes it); fails after 30 seconds.
        /// </summary>
        public static Task<T> NextMessage<T>(ITinyMessengerHub hub) where T : class, ITinyMessage
        {
            var received = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            hub.Subscribe<T>(m => received.TrySetResult(m), true);
            return received.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }
    }

    [CollectionDefinition(ServerFixture.Collection)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
