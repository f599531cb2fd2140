/*
 * Exposes POST endpoints that add, delete, list, change and reload EM devices. Each record action
 * creates a fresh EMDeviceModel, passes the bound body to it, and wraps the boolean outcome in a
 * ResponsesData envelope. In that envelope Code 0 means success and 1 means failure, and the
 * caller's RequestId is echoed back. Reload instead calls the static EMDeviceInit, so it acts on
 * shared device state rather than on a per-request model. The controller keeps no state of its own
 * between requests.
 */
using System.Collections.Generic;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Codes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Device.EMDevice;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// The write actions list AdminRole and DeviceRole in ApiAuthorize; Query also lists ReadRole,
    /// so read-only users can reach the device list.
    /// </summary>
    [RoutePrefix("apis/EMDeviceManagement")]
    public class EMDeviceManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] EMDeviceData RequestObj)
        {
            // The model reports success as a bool and fills ErrMessage; the controller does no
            // validation of its own before delegating.
            bool Result = new EMDeviceModel().EMDeviceAdd(RequestObj, out string ErrMessage);
            // Message carries whatever text the model set, on success as well as on failure.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new EMDeviceModel().EMDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // Query binds no body, so RequestId is fixed at 0; Data is filled from the out list
            // whatever Result is.
            bool Result = new EMDeviceModel().EMDeviceQuery(out List<EMDeviceDataInfo> EMDeviceDataInfo, out string ErrMessage);
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = EMDeviceDataInfo });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] EMDeviceData RequestObj)
        {
            bool Result = new EMDeviceModel().EMDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Reload")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = EMDeviceInit.ReloadDevice();
            // The null-conditional lets Reload be called with an empty body, giving RequestId 0;
            // the message comes from ConfigHelper on success and from a fixed failure text
            // otherwise.
            return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = Result ? 0 : 1, Message = Result ? ConfigHelper.重载成功 : "设备重载失败" });
        }
    }
}
