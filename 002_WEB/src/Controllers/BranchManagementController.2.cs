/*
 * Maps four POST actions for branch records under apis/BranchManagement. These actions check
 * PersonsRole rather than DeviceRole, next to AdminRole. Add and Change bind a BranchData JSON
 * body, Delete binds GeneralIdDeleteClass, and only Query also admits ReadRole. No fields are
 * declared, so each request stands alone.
 */
using MySql.Data;
using Dapper;
using System.Web;
using log4net;
using System.Net.Http;
using MySql;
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
    /// On the actions below, the Route, HttpPost and ApiAuthorize attributes appear in varying
    /// order, which has no effect in C#. Only which attributes each method carries matters.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/BranchManagement")]
    public class BranchManagementController : ApiController
    {
        /// <summary>
        /// 增加工班
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.Route("Add")]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Add([FromBody] BranchData RequestObj)
        {
            // Bound to POST apis/BranchManagement/Add, with RequestObj deserialized from the JSON
            // body as BranchData.
            return null;
        }

        /// <summary>
        /// 删除工班
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Delete")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Takes GeneralIdDeleteClass, the same id body that the Delete actions of the other
            // controllers in this document bind.
            return null;
        }

        /// <summary>
        /// 查询工班
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [System.Web.Http.Route("Query")]
        public IHttpActionResult Query()
        {
            // The only action in this controller that also admits ReadRole. It declares no
            // parameters, so no request body is bound.
            return null;
        }

        /// <summary>
        /// 更改工班
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.Route("Change")]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Change([FromBody] BranchData RequestObj)
        {
            // Shares Add's BranchData body and role list, so the two routes accept identical
            // requests and differ only by URL.
            return null;
        }
    }
}
