/*
 * Declares a hook endpoint and the JSON shapes for callbacks that a media server posts over HTTP.
 * These cover the request body for a stream that is not found, and the request and reply for a
 * stream with no readers. The lowercase property names bind to the JSON fields of the same names.
 */
using DbModel;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI.WebControls;
using 隧道施工人员安全管理系统_WEB_;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.GB28181
{
    /// <summary>
    /// Actions resolve under this prefix, for example POST Zlmediakit/hook/on_stream_not_found.
    /// </summary>
    [RoutePrefix("Zlmediakit/hook")]
    public class ZLMediaKitHookController : ApiController
    {
        [Route("on_stream_not_found"), HttpPost]
        public IHttpActionResult on_stream_not_found([FromBody]ZlmediaKitOnStreamNotFound RequestObj)
        {
            return null;
        }
    }

    public class ZlmediaKitOnStreamNotFound
    {
        public string mediaServerId { get; set; }
        public string app { get; set; }
        public string id { get; set; }
        public string ip { get; set; }
        /// <summary>
        /// The @ escape lets the property be named params, a C# keyword, so it binds to the JSON
        /// field "params".
        /// </summary>
        public string @params { get; set; }
        public int port { get; set; }
        public string schema { get; set; }
        public string stream { get; set; }
        public string vhost { get; set; }
    }


    public class ZlmediaKitOnStreamNotFoundRespond
    {
        public int code { get; set; }
        public string msg { get; set; }
    }
    public class ZlmediaKitOnStreamNoneReader
    {
        public string mediaServerId { get; set; }
        public string app { get; set; }
        public string schema { get; set; }
        public string stream { get; set; }
        public string vhost { get; set; }
    }

    public class ZlmediaKitOnStreamNoneReaderRespond
    {
        /// <summary>
        /// By default the reply sets close to true with code 0.
        /// </summary>
        public bool close { get; set; } = true;
        public int code { get; set; } = 0;
    }
}
