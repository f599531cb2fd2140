/*
 * Handles LPR device records. Add, delete, query and change each go through a new LPRDeviceModel
 * per request. Reload does not touch the records; it re-runs CarStatistics.Init instead. Replies
 * are ResponsesData envelopes that echo the body's RequestId where a body is read, with Code 0 for
 * success and 1 for failure.
 */
using System.Collections.Generic;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Write actions list AdminRole and DeviceRole; Query also admits ReadRole.
    /// </summary>
    [RoutePrefix("apis/LPRDeviceManagement")]
    public class LPRDeviceManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] LPRDeviceData RequestObj)
        {
            // The model's bool decides Code, and its ErrMessage is returned as Message.
            bool Result = new LPRDeviceModel().LPRDeviceAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new LPRDeviceModel().LPRDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // Query binds no body, so RequestId is fixed at 0 and the device list is sent in Data.
            bool Result = new LPRDeviceModel().LPRDeviceQuery(out List<LPRDeviceDataInfo> LPRDeviceDataInfo, out string ErrMessage);
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = LPRDeviceDataInfo });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] LPRDeviceData RequestObj)
        {
            // Change follows the same pattern as Add, with the record identified inside the bound
            // LPRDeviceData.
            bool Result = new LPRDeviceModel().LPRDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Reload")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Cars have no device connection of their own; reloading re-reads the car statistics.
            CarStatistics.Init(out string ErrMessage);
            // Init's result, if it has one, is not read, so Code is 0 whatever happened;
            // ErrMessage is the only sign of trouble passed back.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = ErrMessage });
        }
    }
}
