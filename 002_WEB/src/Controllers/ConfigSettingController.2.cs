/*
 * Reads and writes configuration parameters through two POST routes under apis/ConfigSetting.
 * ConfigData binds its body to the ConfigData type from the Config namespace, written out in full,
 * and lists only AdminRole. GetConfigData takes no body and lists AdminRole and ReadRole.
 */
using Common;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Sockets;
using System.Web;
using System.Web.Http;
using TcpClass.Client;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// The route template, not the method name, sets each URL, so clients post to
    /// apis/ConfigSetting/ConfigData and apis/ConfigSetting/GetConfigData.
    /// </summary>
    [RoutePrefix("apis/ConfigSetting")]
    public class ConfigSettingController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 设置配置参数
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("ConfigData")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult ConfigData([FromBody] 隧道施工人员安全管理系统_WEB_.Config.ConfigData RequestObj)
        {
            return null;
        }


        /// <summary>
        /// 读取配置参数
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        [HttpPost, Route("GetConfigData")]
        public IHttpActionResult GetConfigData()
        {
            return null;
        }

    }
}
