/*
 * Maps four POST actions for VirtualStepDeviceData records under apis/VirtualStepDeviceManagement.
 * Add and Change bind the same VirtualStepDeviceData type with the same AdminRole and DeviceRole
 * roles. Delete binds GeneralIdDeleteClass, and only Query also admits ReadRole. No fields are
 * declared, so requests share no state and need no particular call order.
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
using System.Net.WebSockets;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Each action's URL is this prefix plus its Route value, such as
    /// apis/VirtualStepDeviceManagement/Add.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/VirtualStepDeviceManagement")]
    public class VirtualStepDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加虚拟人体防碰撞预警
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Add")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] VirtualStepDeviceData RequestObj)
        {
            // RequestObj is deserialized from the JSON request body as VirtualStepDeviceData, the
            // same type Change binds.
            return null;
        }
        /// <summary>
        /// 删除虚拟人体防碰撞预警
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Delete")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Uses the shared GeneralIdDeleteClass id body and is limited to the two write roles.
            return null;
        }

        /// <summary>
        /// 查询虚拟人体防碰撞预警
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.Route("Query")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Declares no parameters, so nothing is bound from the body, and ReadRole is accepted
            // in addition to AdminRole and DeviceRole.
            return null;
        }

        /// <summary>
        /// 更改虚拟人体防碰撞预警
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Change")]
        public IHttpActionResult Change([FromBody] VirtualStepDeviceData RequestObj)
        {
            // Same body type and role list as Add, so the two routes accept identical requests and
            // differ only by URL.
            return null;
        }
    }
}
