using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.DataBaseAssisstance;
using 隧道施工人员安全管理系统_WEB_.ServiceAssistance;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Every action lists AdminRole alone. ReadRole appears on no action here, Query included,
    /// unlike the device and department controllers.
    /// </summary>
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
            return null;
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
            // Delete binds no body, while Change and Add both bind UserApi.
            return null;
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
            // Change and Add share the UserApi body, so both routes accept the same request shape.
            return null;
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
            return null;
        }
    }
}
