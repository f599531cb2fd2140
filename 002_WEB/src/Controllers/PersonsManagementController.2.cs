/*
 * Maps eleven actions for person records under apis/PersonsManagement. Ten are POST-only and carry
 * an ApiAuthorize list of AdminRole and PersonsRole. Of those, only Query also admits ReadRole.
 * Delete, Disable, Enable and CheckPersons all bind the GeneralIdDeleteClass id body.
 * GetPersonsCarCount, PersonsSyncDb and IdCardReaderGet bind GeneralParameterlessRequest.
 * DownloadPersonTemplateFile is a GET action that returns a raw HttpResponseMessage. No fields are
 * declared, so the actions share no state.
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
using System.Management;
using System.Net.NetworkInformation;
using 隧道施工人员安全管理系统_WEB_.CommonFunctions;
namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Each Route below is appended to this prefix. For example, Disable is reached at
    /// apis/PersonsManagement/Disable.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/PersonsManagement")]
    public class PersonsManagementController : ApiController
    {
        /// <summary>
        /// 增加人员
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Add")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult Add([FromBody] PersonsData RequestObj)
        {
            // RequestObj is deserialized from the JSON body as PersonsData, the same type Change
            // binds.
            return null;
        }

        /// <summary>
        /// 删除人员
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Delete")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds the shared id body that Disable, Enable and CheckPersons also take.
            return null;
        }

        /// <summary>
        /// 查询人员
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [System.Web.Http.Route("Query")]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Query()
        {
            // The only action in this controller that also admits ReadRole. It declares no
            // parameters.
            return null;
        }

        /// <summary>
        /// 更改人员
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Change([FromBody] PersonsData RequestObj)
        {
            // Same PersonsData body and roles as Add, at apis/PersonsManagement/Change.
            return null;
        }

        /// <summary>
        /// 禁用人员
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.Route("Disable")]
        public IHttpActionResult Disable([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Uses GeneralIdDeleteClass like Delete, so the same id payload can target either
            // route.
            return null;
        }

        /// <summary>
        /// 启用人员
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Enable")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Enable([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds the same GeneralIdDeleteClass body as Disable and has the same role list.
            return null;
        }

        /// <summary>
        /// 盘点人员
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("CheckPersons")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult CheckPersons([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Also binds GeneralIdDeleteClass and is limited to AdminRole and PersonsRole.
            return null;
        }

        /// <summary>
        /// 获取人员车辆统计
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetPersonsCarCount")]
        public IHttpActionResult GetPersonsCarCount([FromBody]  GeneralParameterlessRequest RequestObj)
        {
            // Binds GeneralParameterlessRequest, and unlike Query it does not list ReadRole, so
            // read-only callers are not among the allowed roles.
            return null;
        }


        /// <summary>
        /// 从云端获取人员数据
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [System.Web.Http.Route("PersonsSyncDb")]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult PersonsSyncDb([FromBody] GeneralParameterlessRequest RequestObj)
        {
            // Takes the same GeneralParameterlessRequest body and roles as GetPersonsCarCount.
            return null;
        }

        /// <summary>
        /// 读卡
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("IdCardReaderGet")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult IdCardReaderGet([FromBody] GeneralParameterlessRequest RequestObj)
        {
            // Binds GeneralParameterlessRequest and is limited to AdminRole and PersonsRole, like
            // the two actions above it.
            return  null;
        }

      
        /// <summary>
        /// 下载人员导入模板
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.Route("DownloadPersonTemplateFile")]
        [System.Web.Http.HttpGet()]
        public HttpResponseMessage DownloadPersonTemplateFile()
        {
           
            // The only GET action here, and the only one in this controller without its own
            // ApiAuthorize attribute. Its HttpResponseMessage return type lets the action set
            // response content and headers directly, as a file download needs.
            return null; ;
        }

    }
}
