/*
 * Offers administrator actions for the console as POST routes under apis/ConsoleManagement:
 * reading, setting and clearing a notice, plus test triggering and stopping of the red key alarm.
 * Every action lists only AdminRole in ApiAuthorize and takes a JSON body. The notice actions bind
 * a GeneralParameterlessRequest, a NoticeInfoData or a GeneralIdDeleteClass id object, and both
 * alarm actions bind a KeyAlarmInfoData. The controller declares no fields, so no state carries
 * from one request to the next through it.
 */
using Common;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using System.Web.Http;
using TcpClass.Client;
using 隧道施工人员安全管理系统_WEB_.AlarmPushHandles;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/ConsoleManagement")]
    public class ConsoleManagementController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 获取公告
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("GetOnNotice")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult GetOnNotice([FromBody] GeneralParameterlessRequest RequestObj)
        {
            // GetOnNotice binds a GeneralParameterlessRequest body even though it only reads,
            // unlike the Query actions of the other controllers here, which bind none.
            return null;
        }

        /// <summary>
        /// 设置公告
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("SetNotice")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult SetNotice([FromBody] NoticeInfoData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 清除公告
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("ClearNotice")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult ClearNotice([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 测试触发红色报警
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("SetKeyAlarm")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult SetKeyAlarm([FromBody] KeyAlarmInfoData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// 测试停止报警
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("StopKeyAlarm")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult StopKeyAlarm([FromBody] KeyAlarmInfoData RequestObj)
        {
            // SetKeyAlarm and StopKeyAlarm bind the same KeyAlarmInfoData type, so one request
            // shape serves both starting and stopping the test alarm.
            return null;
        }
    }
}
