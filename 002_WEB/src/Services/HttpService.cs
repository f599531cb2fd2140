/*
 * Hosts a self-hosted Web API server on the given port, using attribute routes plus the
 * api/{controller}/{action}/{id} convention, with CORS opened to every origin, header and method.
 * The constructor only builds the server; StartHttpServer opens it and CloseHttpServer or Dispose
 * shuts it down.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.SelfHost;
using System.Web.SessionState;
using 隧道施工人员安全管理系统_WEB_.PlatformApi;

namespace 隧道施工人员安全管理系统_WEB_.Services
{
    public class HttpService : IDisposable
    {
        private readonly HttpSelfHostServer _server;
        public int Port { get; set; }

        public HttpService(int port)
        {
            Port = port;

            var config = new HttpSelfHostConfiguration($"http://0.0.0.0:{Port}");

            // Mono's self-host keeps one blocked thread-pool thread per concurrent receive: with 3000 the
            // pool (200 threads) starves, each request waits ~1 s and the service stops after ~200 requests
            config.MaxConcurrentRequests = 4; // 最大请求数量
            // 10 * 1024 * 1024 is 10,485,760 bytes. In Buffered mode a request body is read fully
            // into memory, so this limit and MaxReceivedMessageSize are kept equal.
            config.MaxBufferSize = 10 * 1024 * 1024; // 最大请求正文的大小
            config.MaxReceivedMessageSize = 10 * 1024 * 1024;
            config.TransferMode = TransferMode.Buffered;

            // Attribute routes are registered before the convention route, so controllers can use
            // [Route] and the API pattern side by side.
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute("API", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });

            CorsHandle.EnableCors(config, "*", "*", "*", "*");


            _server = new HttpSelfHostServer(config);
        }

        public Task StartHttpServer()
        {
            try
            {
                // Only exceptions thrown synchronously reach the catch. A failure reported later
                // through the returned task must be observed by the caller.
                return _server.OpenAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"HTTP服务出错 : {ex}");
                // A synchronous failure is logged and turned into a completed task, so the caller
                // sees success even though the server never opened.
                return Task.CompletedTask;
            }
        }

        public Task CloseHttpServer()
        {
            if (_server != null)
            {
                return _server.CloseAsync();
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Fire-and-forget: Dispose returns before the close finishes, and any close error is
            // never observed.
            Task.Run(async () => await CloseHttpServer());
        }
    }
}
