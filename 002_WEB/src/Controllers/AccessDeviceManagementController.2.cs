/*
 * Exposes seven POST-only Web API actions for access devices under the apis/AccessDeviceManagement
 * prefix. Each URL is the class prefix joined with the action's Route value, and HttpPost limits
 * every action to POST, the read action included. Each action lists its allowed roles in
 * ApiAuthorize. Only Query adds ReadRole to AdminRole and DeviceRole. The controller declares no
 * fields, so requests share no state and need no call order.
 */
using Dapper;
using System.Web;
using log4net;
using System.Net.Http;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Web.Http.Results;
using System.Web.Http.Controllers;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Web.Http.Description;
using Newtonsoft.Json.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using System.Web.Http;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.HostListener;
using 隧道施工人员安全管理系统_WEB_.DbOpreate;
namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Every action's URL is this prefix plus its Route value, for example
    /// apis/AccessDeviceManagement/Add, so renaming the prefix moves all seven endpoints at once.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/AccessDeviceManagement")]
    public class AccessDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加门禁设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Add")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] AccessDeviceData RequestObj)
        {
            // RequestObj is deserialized from the JSON request body into AccessDeviceData, the
            // same type Change binds, so both routes accept the same payload shape.
            return null;
        }

        /// <summary>
        /// 删除门禁设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("Delete")]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds the shared GeneralIdDeleteClass body, the same shape Reload takes, so a client
            // builds one kind of id payload for both routes.
            return null;
        }

        /// <summary>
        /// 查询门禁设备
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [System.Web.Http.Route("Query")]
        public IHttpActionResult Query()
        {
            // Declares no parameters, so nothing is read from the request body, and ReadRole is
            // accepted here in addition to the two write roles.
            return null;
        }

        /// <summary>
        /// 更改门禁设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("Change")]
        public IHttpActionResult Change([FromBody] AccessDeviceData RequestObj)
        {
            // Reached at apis/AccessDeviceManagement/Change and limited to AdminRole and
            // DeviceRole, with the same AccessDeviceData body as Add.
            return null;
        }

        /// <summary>
        /// 重载门禁设备
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("Reload")]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Although this is a separate route, its body is bound exactly as Delete's is, through
            // GeneralIdDeleteClass.
            return null;
        }

        /// <summary>
        /// 清空设备所有卡片
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("RemoveAllCard")]
        public IHttpActionResult RemoveAllCard()
        {
            // Declares no parameters, so no device or card is chosen from the request, and only
            // the two write roles are listed.
            return null;
        }

        /// <summary>
        /// 发卡
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("CardIssue")]
        public IHttpActionResult CardIssue()
        {
            // Like RemoveAllCard, takes no parameters and is limited to AdminRole and DeviceRole
            // at apis/AccessDeviceManagement/CardIssue.
            return null;
        }
    }
}
