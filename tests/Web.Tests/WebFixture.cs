using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Services;

namespace Web.Tests
{
    /// <summary>
    /// Starts the program's HTTP service as Form1 does (UserAuth.Init, then HttpService on a port)
    /// on a free local port, against the MariaDB that run-tests.sh prepared, and logs in as the
    /// seeded administrator. Test classes join it with [Collection("Web")].
    /// </summary>
    public class WebFixture : IDisposable
    {
        public readonly int Port;
        public readonly HttpService Http;
        public readonly HttpClient Client;
        /// <summary>Token of the seeded administrator (admin / admin123).</summary>
        public readonly string AdminToken;

        public WebFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            UserAuth.Init();
            Http = new HttpService(Port);
            Http.StartHttpServer().Wait();
            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/") };
            Client.DefaultRequestHeaders.ExpectContinue = false;
            AdminToken = (string)Login("admin", "admin123")["Token"];
        }

        /// <summary>POST apis/token/Login; returns the TokenInfo reply.</summary>
        public JObject Login(string userName, string password)
        {
            return Post("apis/token/Login", new { UserName = userName, Password = password }, null).Body;
        }

        /// <summary>
        /// POSTs body (as JSON; an empty body when null) to route with token in the Authorization
        /// header (the administrator's unless given; "" sends none). Body is the parsed JSON reply
        /// (null when it is not JSON, e.g. the 401 text).
        /// </summary>
        public (HttpStatusCode Status, JObject Body) Post(string route, object body = null, string token = "admin")
        {
            var request = new HttpRequestMessage(HttpMethod.Post, route);
            if (token == "admin") token = AdminToken;
            if (!string.IsNullOrEmpty(token)) request.Headers.TryAddWithoutValidation("Authorization", token);
            request.Content = new StringContent(body == null ? "" : JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            HttpResponseMessage response = Client.SendAsync(request).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            JObject json = null;
            try { json = JObject.Parse(text); } catch (JsonReaderException) { }
            return (response.StatusCode, json);
        }

        public void Dispose()
        {
            Client.Dispose();
            Http.CloseHttpServer().Wait();
        }
    }

    [CollectionDefinition("Web")]
    public class WebCollection : ICollectionFixture<WebFixture>
    {
    }
}
