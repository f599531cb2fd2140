/*
 * Manages red alarm devices as POST-only Web API actions under apis/KeyAlarmDeviceManagement,
 * where each URL is the prefix plus the action's Route value, for example
 * apis/KeyAlarmDeviceManagement/Change. Add and Change both bind a KeyAlarmDeviceData from the
 * JSON body, so one record shape serves creating and editing. Delete binds a GeneralIdDeleteClass
 * id object, and Query binds nothing. AdminRole and DeviceRole are listed for the writing actions,
 * and Query's list adds ReadRole. Every action is marked NoInlining.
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
    /// 红色报警设备的管理
    /// </summary>
    [RoutePrefix("apis/KeyAlarmDeviceManagement")]
    public class KeyAlarmDeviceManagementController : System.Web.Http.ApiController
    {

        /// <summary>
        /// 增加红色报警器设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] KeyAlarmDeviceData RequestObj)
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
            // Delete binds the same GeneralIdDeleteClass id object that the delete routes of the
            // other device controllers use, not a full KeyAlarmDeviceData.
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
            return null;
        }

        /// <summary>
        /// 修改数据操作
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Change([FromBody] KeyAlarmDeviceData RequestObj)
        {
            return null;
        }

    }
}
