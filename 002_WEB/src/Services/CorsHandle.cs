/*
 * Adds a Web API message handler through EnableCors. The handler answers an OPTIONS request itself
 * with an empty 200, without reaching any controller. Every other request goes on down the
 * pipeline, and both kinds of response get the four configured Access-Control headers.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Services
{
    /// <summary>
    /// 跨域处理：回答 OPTIONS 预检请求，并给每个回复加上 Access-Control-Allow-* 头
    /// </summary>
    public class CorsHandle : DelegatingHandler
    {
        private readonly string _origins;
        private readonly string _headers;
        private readonly string _methods;
        private readonly string _exposedHeaders;

        public CorsHandle(string origins, string headers, string methods, string exposedHeaders)
        {
            _origins = origins;
            _headers = headers;
            _methods = methods;
            _exposedHeaders = exposedHeaders;
        }

        public static void EnableCors(HttpConfiguration config, string origins, string headers, string methods, string exposedHeaders)
        {
            config.MessageHandlers.Add(new CorsHandle(origins, headers, methods, exposedHeaders));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Because OPTIONS is answered here, no route needs its own OPTIONS action for a
            // preflight request.
            HttpResponseMessage response = request.Method == HttpMethod.Options
                ? new HttpResponseMessage(HttpStatusCode.OK)
                : await base.SendAsync(request, cancellationToken);
            // TryAddWithoutValidation skips the header format checks, so a configured list such as
            // "GET, POST" is sent exactly as given.
            response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", _origins);
            response.Headers.TryAddWithoutValidation("Access-Control-Allow-Headers", _headers);
            response.Headers.TryAddWithoutValidation("Access-Control-Allow-Methods", _methods);
            response.Headers.TryAddWithoutValidation("Access-Control-Expose-Headers", _exposedHeaders);
            return response;
        }
    }
}
