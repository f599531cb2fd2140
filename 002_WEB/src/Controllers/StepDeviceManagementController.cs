/*
 * Manages step devices under apis/StepDeviceManagement: add, change and delete go through
 * StepDeviceModel, Query lists all devices, and Reload asks PointingDeviceInit to reload one
 * device by id. Every reply is a ResponsesData with Code 0 on success and 1 on failure. Each reply
 * echoes the caller's RequestId, except Query, which takes no body. Only Query admits ReadRole;
 * the others need AdminRole or DeviceRole.
 */
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.PointingDevice;
using System.Web.Http;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/StepDeviceManagement")]
    public class StepDeviceManagementController : ApiController
    {
        [Route("Add"),HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] StepDeviceData RequestObj)
        {
            bool ok = new StepDeviceModel().StepDeviceAdd(RequestObj, out string ErrMessage);
            // The model's ErrMessage is passed back in Message whether the call succeeded or not.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        [Route("Delete"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool ok = new StepDeviceModel().StepDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            bool ok = new StepDeviceModel().StepDeviceQuery(out List<StepDeviceDataInfo> list, out string ErrMessage);
            // The device list goes into Data as objects, not as a JSON string in Message as in the
            // home data endpoints.
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = list });
        }

        [Route("Change"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Change([FromBody] StepDeviceData RequestObj)
        {
            bool ok = new StepDeviceModel().StepDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        [Route("Reload"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Reload takes only Id from the GeneralIdDeleteClass body and goes through
            // PointingDeviceInit instead of StepDeviceModel.
            bool Result = PointingDeviceInit.ReloadStepDevice(RequestObj.Id, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }
    }
}
