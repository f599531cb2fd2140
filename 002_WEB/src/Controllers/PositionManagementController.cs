/*
 * Handles position records. Positions are added, deleted, listed and changed, each through a new
 * PositionModel, and results come back in ResponsesData with Code 0 for success and 1 for failure.
 * Its actions list PersonsRole rather than DeviceRole, and Query also admits ReadRole.
 */
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/PositionManagement")]
    public class PositionManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] PositionData RequestObj)
        {
            // The bound body goes to the model unchanged, and its RequestId is echoed in the
            // reply.
            bool ok = new PositionModel().PositionAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Deletion uses the shared GeneralIdDeleteClass body, so the caller sends an Id and a
            // RequestId.
            bool ok = new PositionModel().PositionRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // Query reads no body, so RequestId is not set; the positions are returned in Data.
            bool ok = new PositionModel().PositionQuery(out List<PositionDataInfo> list, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = list });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] PositionData RequestObj)
        {
            // Change mirrors Add: the model's bool decides Code, and its text becomes Message.
            bool ok = new PositionModel().PositionChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
    }
}
