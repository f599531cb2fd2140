/*
 * Maintains the LPR white list. Add, Delete and Change write through a new LPRWhiteListModel. Only
 * when that write succeeds do they call CarStatistics.UpdateLPRWhiteList, so the car statistics
 * pick up the change. Query reads through the model alone and leaves CarStatistics untouched.
 */
using System.Collections.Generic;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/LPRWhiteManagement")]
    public class LPRWhiteListManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] LPRWhiteListData RequestObj)
        {
            bool Result = new LPRWhiteListModel().LPRWhiteListAdd(RequestObj, out string ErrMessage);
            // Refreshing only after a successful write means a failed add leaves CarStatistics'
            // white list as it was.
            if (Result)
            {
                CarStatistics.UpdateLPRWhiteList();
            }
            // The reply reflects only the model's result; UpdateLPRWhiteList's outcome does not
            // change Code or Message.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new LPRWhiteListModel().LPRWhiteListRemove(RequestObj, out string ErrMessage);
            // Deletion follows the same order as Add: store first, then refresh CarStatistics.
            if (Result)
            {
                CarStatistics.UpdateLPRWhiteList();
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // RequestId is 0 because Query reads no body.
            bool Result = new LPRWhiteListModel().LPRWhiteListQuery(out List<LPRWhiteListDataInfo> LPRWhiteListDataInfo, out string ErrMessage);
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = LPRWhiteListDataInfo });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] LPRWhiteListData RequestObj)
        {
            bool Result = new LPRWhiteListModel().LPRWhiteListChange(RequestObj, out string ErrMessage);
            // A change is pushed to CarStatistics only on success, as with Add and Delete.
            if (Result)
            {
                CarStatistics.UpdateLPRWhiteList();
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }
    }
}
