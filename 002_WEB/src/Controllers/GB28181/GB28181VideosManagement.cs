/*
 * Exposes HTTP endpoints to add, delete, list and change GB28181 video devices, and to get an FLV
 * playback URL for one device. It also receives the media server's stream-not-found callback. Each
 * management action creates a new GB28181VideosModel for that request and calls one method on it,
 * which returns a success flag and an error message. Those two values become a ResponsesData reply
 * with Code 0 or 1. Playback and the callback both go through the static ZlmediaKitGb28181 class,
 * and the callback uses its shared GB28181 instance to look up a device and invite it to push
 * video.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.GB28181
{
    /// <summary>
    /// Access to every action is checked by ApiAuthorize against the listed roles. Read-only
    /// callers (ReadRole) can reach Query and GetVideoUrl, but none of the actions that write.
    /// </summary>
    [RoutePrefix("apis/GB28181VideoDeviceManagement")]
    public class GB28181VideosManagementController : ApiController
    {
        [ApiAuthorize(roles: new string[] { "AdminRole","DeviceRole" })]
        [Route("Add")]
        [HttpPost]
        public IHttpActionResult Add([FromBody] GB28181VideoDeviceData RequestObj)
        {
            // The model sets ErrMessage on both paths, and it is passed back unchanged.
            bool ok = new GB28181VideosModel().VideoDeviceAdd(RequestObj, out string ErrMessage);
            // RequestId is copied from the request so the client can match this reply to its call.
            // Code is 0 on success and 1 on failure.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "DeviceRole" })]
        [Route("Delete")]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool ok = new GB28181VideosModel().VideoDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [Route("Query")]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // No body is read here, so the whole device list comes back in Data. Data may be empty
            // or null when Code is 1.
            bool ok = new GB28181VideosModel().VideoDeviceQuery(out List<GB28181VideoDeviceDataInfo> GB28181VideoDeviceDataInfo, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = GB28181VideoDeviceDataInfo });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "DeviceRole" })]
        [Route("Change")]
        [HttpPost]
        public IHttpActionResult Change([FromBody] GB28181VideoDeviceData RequestObj)
        {
            bool ok = new GB28181VideosModel().VideoDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [Route("GetVideoUrl")]
        [HttpPost]
        public IHttpActionResult GetVideoUrl()
        {
            // When SipUserName is missing, FirstOrDefault yields a default KeyValuePair whose
            // Value is null, and ?? turns that into an empty string. How an empty name is handled
            // is left to CreateFlvUrl.
            string SipUserName = Request.GetQueryNameValuePairs().FirstOrDefault(q => q.Key == "SipUserName").Value ?? "";
            // Url is placed in Data whether or not the call succeeded.
            bool ok = ZlmediaKitGb28181.CreateFlvUrl(SipUserName, out string Url, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = Url });
        }
    }


    /// <summary>
    /// Receives callbacks posted by the ZLMediaKit media server under Zlmediakit/hook. Replies
    /// carry only code and msg.
    /// </summary>
    [RoutePrefix("Zlmediakit/hook")]
    public class ZLMediaKitHookController : ApiController
    {
        [Route("on_stream_not_found")]
        [HttpPost]
        public IHttpActionResult on_stream_not_found([FromBody] ZlmediaKitOnStreamNotFound RequestObj)
        {
            // 无人推流：流名即国标设备的SIP用户名，邀请该设备推流
            if (!ZlmediaKitGb28181.GB28181.GetSIPAccountBinding(RequestObj.stream, out var SipAccount))
            {
                // When no SIP binding exists for the stream name, the reply is -1 at once and no
                // device is invited.
                return Json(new ZlmediaKitOnStreamNotFoundRespond { code = -1, msg = "设备未注册" });
            }
            try
            {
                // Wait blocks the request thread until the invite finishes, so the reply reflects
                // its real outcome. Faults raised through Wait arrive wrapped in an
                // AggregateException.
                ZlmediaKitGb28181.GB28181.StartVideoHandler(SipAccount).Wait();
            }
            catch (System.Exception Ex)
            {
                // GetBaseException unwraps the AggregateException from Wait, so msg holds the
                // inner cause instead of the wrapper's text.
                return Json(new ZlmediaKitOnStreamNotFoundRespond { code = -1, msg = Ex.GetBaseException().Message });
            }
            // Code 0 is sent only after StartVideoHandler completed without throwing.
            return Json(new ZlmediaKitOnStreamNotFoundRespond { code = 0, msg = "success" });
        }
    }
    /// <summary>
    /// Body of the stream-not-found callback. The lowercase property names match the JSON field
    /// names the media server posts. The stream field is used as the key for the SIP binding
    /// lookup.
    /// </summary>
    public class ZlmediaKitOnStreamNotFound
    {
        public string mediaServerId { get; set; }
        public string app { get; set; }
        public string id { get; set; }
        public string ip { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword params serve as a property name, so it binds to the
        /// JSON field "params".
        /// </summary>
        public string @params { get; set; }
        public int port { get; set; }
        public string schema { get; set; }
        public string stream { get; set; }
        public string vhost { get; set; }
    }

    /// <summary>
    /// Reply to the hook: code 0 means success and -1 means failure, with msg carrying the reason.
    /// </summary>
    public class ZlmediaKitOnStreamNotFoundRespond
    {
        public int code { get; set; }
        public string msg { get; set; }
    }
    /// <summary>
    /// Body shape for a stream-none-reader callback. It keeps the identifying fields of the
    /// not-found body, without the client's id, ip, port and params.
    /// </summary>
    public class ZlmediaKitOnStreamNoneReader
    {
        public string mediaServerId { get; set; }
        public string app { get; set; }
        public string schema { get; set; }
        public string stream { get; set; }
        public string vhost { get; set; }
    }
}
