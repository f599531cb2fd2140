/*
 * Maintains safe distance sections through POST routes under apis/SafeDistanceSectionManagement.
 * Add and Change bind SafeDistanceSectionData from the JSON body, Delete binds a
 * GeneralIdDeleteClass id object, and Query and GetSafeDistance bind nothing. AdminRole and
 * DeviceRole are listed for all five actions, and the two reading actions add ReadRole to that
 * list.
 */
using Common;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using System.Web.Http;
using TcpClass.Client;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Each URL is this prefix plus the action's Route value, so the recorder-facing read is
    /// apis/SafeDistanceSectionManagement/GetSafeDistance.
    /// </summary>
    [RoutePrefix("apis/SafeDistanceSectionManagement")]
    public class SafeDistanceSectionManagementController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 增加安全距离
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] SafeDistanceSectionData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 删除安全距离
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Delete follows the id-object pattern of the delete routes in the other controllers,
            // binding GeneralIdDeleteClass.
            return null;
        }


        /// <summary>
        /// 查询安全距离
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Query and GetSafeDistance carry identical role lists, and neither binds a body.
            return null;
        }

        /// <summary>
        /// 修改安全距离
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Change([FromBody] SafeDistanceSectionData RequestObj)
        {
            // Change binds the same SafeDistanceSectionData as Add, so one record shape serves
            // both creating and editing.
            return null;
        }

        /// <summary>
        /// 读取安全距离的ID，用来给执法记录仪读取。
        /// 安全距离的区域值
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("GetSafeDistance")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult GetSafeDistance()
        {
            return null;
        }
    }
}
