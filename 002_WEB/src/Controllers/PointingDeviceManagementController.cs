/*
 * Exposes add, delete, list and change actions for pointing device records, each through a new
 * PointDeviceModel per request. Reload is the exception: it asks PointingDeviceInit to reload a
 * single device chosen by Id. Replies use ResponsesData, with Code 0 for success and 1 for
 * failure.
 */
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.PointingDevice;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/PointingDeviceManagement")]
    public class PointingDeviceManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] PointingDeviceData RequestObj)
        {
            // The model's bool becomes Code, and its ErrMessage is returned as Message with the
            // caller's RequestId.
            bool ok = new PointDeviceModel().PointDeviceAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool ok = new PointDeviceModel().PointDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            bool ok = new PointDeviceModel().PointDeviceQuery(out List<PointingDeviceDataInfo> list, out string ErrMessage);
            // RequestId is left unset because Query reads no body; the device list goes out in
            // Data.
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = list });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] PointingDeviceData RequestObj)
        {
            bool ok = new PointDeviceModel().PointDeviceChange(RequestObj, out string ErrMessage);
            // Change follows the same pattern as Add, with the record carried in the bound
            // PointingDeviceData.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        [Route("Reload")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Unlike the Reload actions of the other device controllers, this one needs the body:
            // its Id picks the device to reload, and PointingDeviceInit's message is returned.
            bool Result = PointingDeviceInit.ReloadPointingDevice(RequestObj.Id, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }
    }
}
