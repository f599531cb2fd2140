/*
 * Exposes beacon anchor device maintenance as POST-only Web API actions. Each URL is the prefix
 * apis/BeaconAnchorDeviceManagement followed by the action's Route value, for example
 * apis/BeaconAnchorDeviceManagement/Add. Add and Change take their record from the JSON request
 * body through [FromBody], Delete takes a GeneralIdDeleteClass id object, and Query reads no body
 * at all. The ApiAuthorize role lists hold AdminRole and DeviceRole for the writing actions, and
 * Query's list adds ReadRole. Every action is marked NoInlining, so the JIT keeps it as a separate
 * method.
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
    /// 定位设备（信标）的管理
    /// </summary>
    [RoutePrefix("apis/BeaconAnchorDeviceManagement")]
    public class BeaconAnchorDeviceManagementController : System.Web.Http.ApiController
    {

        /// <summary>
        /// 增加定位设备-信标
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] BeaconAnchorDeviceData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 查询操作
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Query is the only action here without a body parameter, so nothing from the request
            // body is bound for it.
            return null;
        }

        /// <summary>
        /// 修改数据操作
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Change([FromBody] PointingDeviceData RequestObj)
        {
            return null;
        }

    }
}
