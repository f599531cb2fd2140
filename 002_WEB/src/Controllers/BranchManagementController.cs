/*
 * Exposes POST endpoints under apis/BranchManagement that add, delete, query and change
 * departments through a new BranchModel per request. Each write adds an OperationLog entry after
 * the model call, passing its success flag, so failed attempts are logged as well; Query logs
 * nothing. Replies use ResponsesData with Code 0 for success, 1 for failure, and the model's error
 * text as Message.
 */
using System.Collections.Generic;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/BranchManagement")]
    public class BranchManagementController : ApiController
    {
        /// <summary>
        /// 添加部门
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [Route("Add")]
        public IHttpActionResult Add([FromBody] BranchData RequestObj)
        {

            // The model signals failure by returning false and puts its reason in the ErrMessage
            // out value.
            bool ok = new BranchModel().BranchAdd(RequestObj, out string ErrMessage);
            // The arguments are the action label, the route, the method name and the result. The
            // route string is written by hand, so it has to be kept in step with the Route
            // attribute if that changes.
            OperationLog.Add("添加部门", "apis/BranchManagement/Add", "Add", ok);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 删除部门
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Delete binds GeneralIdDeleteClass, the body type shared by delete actions across
            // these controllers, and its RequestId is echoed below.
            bool ok = new BranchModel().BranchRemove(RequestObj, out string ErrMessage);
            OperationLog.Add("删除部门", "apis/BranchManagement/Delete", "Delete", ok);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        /// <summary>
        /// 查询部门
        /// </summary>
        /// <returns></returns>
        [Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // Query is the only branch action that also lists ReadRole. The list is returned as
            // Data even when ok is false.
            bool ok = new BranchModel().BranchQuery(out List<BranchDataInfo> BranchDataInfo, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = BranchDataInfo });
        }

        /// <summary>
        /// 修改部门
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [Route("Change")]
        [HttpPost]
        public IHttpActionResult Change([FromBody] BranchData RequestObj)
        {
            // Change binds the same BranchData body type as Add and is logged the same way.
            bool ok = new BranchModel().BranchChange(RequestObj, out string ErrMessage);
            OperationLog.Add("修改部门", "apis/BranchManagement/Change", "Change", ok);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
    }
}
