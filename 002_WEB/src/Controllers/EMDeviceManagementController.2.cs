/*
 * Maps five POST actions for EMDeviceData records under apis/EMDeviceManagement. Add and Change
 * bind an EMDeviceData body. Delete and Reload both bind GeneralIdDeleteClass, so a client sends
 * the same id body to either route. Write actions list AdminRole and DeviceRole in ApiAuthorize,
 * and Query adds ReadRole. The controller keeps no fields, so there is no shared state between
 * calls.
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
    /// All five Route values below are relative to this prefix, so Reload is reached at
    /// apis/EMDeviceManagement/Reload.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/EMDeviceManagement")]
    public class EMDeviceManagementController : ApiController
    {
        /// <summary>
        /// 增加应急设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] EMDeviceData RequestObj)
        {
            // RequestObj is deserialized from the JSON body as EMDeviceData, the same type Change
            // binds.
            return null;
        }

        /// <summary>
        /// 删除应急设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Only callers holding one of the two listed write roles pass ApiAuthorize here. The
            // body uses the shared id shape.
            return null;
        }

        /// <summary>
        /// 查询应急设备
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.Route("Query")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Takes no parameters and is the one action here that lists ReadRole.
            return null;
        }

        /// <summary>
        /// 更改应急设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Change([FromBody] EMDeviceData RequestObj)
        {
            // Same EMDeviceData body and role list as Add, reached at
            // apis/EMDeviceManagement/Change.
            return null;
        }

        /// <summary>
        /// 应急设备重载
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Reload")]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds GeneralIdDeleteClass exactly as Delete does, so only the URL distinguishes the
            // two requests.
            return null;
        }
    }
}
