/*
 * Answers face terminals under api/RuiYing: device lookup by serial number, card-to-person
 * resolution and a list of connected clients. The first two share one rule: an unknown device
 * yields Code 1 with no data.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.FaceDevice;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("api/RuiYing")]
    public class RuiYingSendController : ApiController
    {
        [Route("GetDeviceDefaultData"), HttpPost]
        public IHttpActionResult GetDeviceDefaultData([FromBody] RuiYingRegister RequestObj)
        {
            // The registering terminal gets its record of the face-device registry.
            if (!FaceDeviceRecognition.CheckDevice(RequestObj?.SerialNo, out FaceDeviceDataInfo Face))
            {
                // With no body, RequestObj is null, so the serial passed on is null and RequestId
                // falls back to 0.
                return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "未找到设备信息" });
            }
            // Code 0 marks success and Data carries the record found in the registry.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = Face });
        }
        // 下发卡片信息
        [Route("CardSendData"), HttpPost]
        public IHttpActionResult CardSendData([FromBody] RuiYingCompilationSendData RequestObj)
        {
            // The cards of registered persons among those sent, with the person's name and work number.
            if (!FaceDeviceRecognition.CheckDevice(RequestObj?.SerialNo, out FaceDeviceDataInfo Face))
            {
                return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "未找到设备信息" });
            }
            // A null card list counts as empty, and cards missing from PersonsList are dropped.
            // For example, cards [3, 7] with only 7 registered give one entry for card 7.
            var Cards = (RequestObj.Cards ?? new List<int>()).Where(c => PersonsStatistics.PersonsList.ContainsKey(c))
                .Select(c => new { CardId = c, PersonsStatistics.PersonsList[c].Name, PersonsStatistics.PersonsList[c].Wno }).ToList();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = Cards });
        }
        [Route("Online"), HttpGet]
        public IHttpActionResult Online()
        {
            List<object> Online;
            // The lock guards ClientConnectInfo while the lazy Select runs; ToList inside the
            // block makes the whole projection happen before the lock is released.
            lock (RuiYingGeneralFace.ClientConnectInfo)
            {
                Online = RuiYingGeneralFace.ClientConnectInfo.Select(e => (object)new { Id = e.Key, Ip = e.Value.Socket.ConnectionInfo.ClientIpAddress, Port = e.Value.Socket.ConnectionInfo.ClientPort, e.Value.Connected, e.Value.Time }).ToList();
            }
            // RequestId is 0 because this GET has no request body.
            return Json(new ResponsesData { RequestId = 0, Code = 0, Message = "", Data = Online });
        }
    }
}
