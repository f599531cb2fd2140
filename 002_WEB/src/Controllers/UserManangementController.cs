/*
 * Exposes POST endpoints under apis/UserManagement to query, delete, change and add users, all
 * listing only AdminRole. Each write goes through a new UserRolesModel, then logs an OperationLog
 * entry with the result, then calls UserAuth.GetUserList and discards its out value. These
 * follow-up steps run whether or not the write succeeded. Query performs none of them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/UserManagement")]
    public class UserManangementController : ApiController
    {
        /// <summary>
        /// 查询用户
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        [Route("Query")]
        [HttpPost]
        public IHttpActionResult Query()
        {
            bool ok = new UserRolesModel().UserRolesQuery(out List<User> UserList, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = UserList });
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <returns></returns>
        [Route("Delete")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Delete()
        {
            // UserName comes from the query string, not a body. When the key is absent the default
            // pair gives null, and that null reaches UserRolesRemove.
            string UserName = Request.GetQueryNameValuePairs().FirstOrDefault(p => p.Key == "UserName").Value;
            bool ok = new UserRolesModel().UserRolesRemove(UserName, out string ErrMessage);
            OperationLog.Add("删除用户", "apis/UserManagement/Delete", "Delete", ok);
            // The out value is discarded. The call runs after logging and before the reply, on
            // success and failure alike.
            UserAuth.GetUserList(out _);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage });
        }

        /// <summary>
        /// 修改用户权限
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Change")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Change([FromBody]  UserApi RequestObj)
        {
            // Only the Data member of the UserApi wrapper reaches the model. RequestId stays on
            // the wrapper and is echoed in the reply.
            bool ok = new UserRolesModel().UserRolesChange(RequestObj.Data, out string ErrMessage);
            OperationLog.Add("修改用户", "apis/UserManagement/Change", "Change", ok);
            UserAuth.GetUserList(out _);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        [HttpPost]
        [Route("Add")]
        public IHttpActionResult Add([FromBody] UserApi RequestObj)
        {
            // Add mirrors Change: the same wrapper, the same log-then-GetUserList sequence, and
            // only the label and route differ.
            bool ok = new UserRolesModel().UserRolesAdd(RequestObj.Data, out string ErrMessage);
            OperationLog.Add("添加用户", "apis/UserManagement/Add", "Add", ok);
            UserAuth.GetUserList(out _);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
    }
}
