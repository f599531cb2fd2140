/*
 * Maps four POST actions for EMFactorData records under apis/EMFactorManagement. Add and Change
 * bind the same EMFactorData type and list the same AdminRole and DeviceRole roles. The two routes
 * therefore accept identical requests. Delete binds GeneralIdDeleteClass, and only Query
 * additionally admits ReadRole. No fields are declared, so calls do not depend on each other.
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
    /// Each Route value below is appended to this prefix, giving URLs such as
    /// apis/EMFactorManagement/Delete.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/EMFactorManagement")]
    public class EMFactorManagementController : ApiController
    {
        /// <summary>
        /// 增加（修改）应急预警阈值
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Add")]
        public IHttpActionResult Add([FromBody] EMFactorData RequestObj)
        {
            // RequestObj is read from the JSON body as EMFactorData, the same shape Change takes.
            return null;
        }

        /// <summary>
        /// 删除应急预警阈值
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Uses the shared GeneralIdDeleteClass body and is limited to the two write roles.
            return null;
        }

        /// <summary>
        /// 查询应急预警阈值
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Declares no parameters, so nothing is bound from the body, and ReadRole is accepted
            // alongside the write roles.
            return null;
        }

        /// <summary>
        /// 应急预警阈值修改
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("Change")]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Change([FromBody] EMFactorData RequestObj)
        {
            // Bound to apis/EMFactorManagement/Change. Its body type and roles match Add, so
            // clients can build one payload for both.
            return null;
        }
    }
}
