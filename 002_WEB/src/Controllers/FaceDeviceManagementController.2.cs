/*
 * Maps nine POST actions for face devices and their person lists under the apis/FaceManagement
 * prefix. Add and Change bind FaceDeviceData. Delete and Reload bind GeneralIdDeleteClass.
 * PersonsIssue, PersonsRemove and PersonsAllRemove all bind FacePersonsIssueClass, so one payload
 * shape serves all three. Query and GetPersons take no parameters and are the only actions that
 * admit ReadRole. The controller holds no fields, so requests share no state.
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
    /// The prefix here is apis/FaceManagement, so Add is reached at apis/FaceManagement/Add rather
    /// than under the controller's class name.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/FaceManagement")]
    public class FaceDeviceManagementController : ApiController
    {
        /// <summary>
        /// 增加人脸设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Add")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] FaceDeviceData RequestObj)
        {
            // RequestObj is deserialized from the JSON body as FaceDeviceData, the same type
            // Change binds.
            return null;
        }

        /// <summary>
        /// 删除人脸设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Delete")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds the shared GeneralIdDeleteClass id body, the same one Reload takes.
            return null;
        }

        /// <summary>
        /// 获取人脸设备
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Query()
        {
            // Takes no parameters and admits ReadRole as well as the two write roles.
            return null;
        }

        /// <summary>
        /// 更改人脸设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.Route("Change")]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult Change([FromBody] FaceDeviceData RequestObj)
        {
            // Same FaceDeviceData body and roles as Add, at apis/FaceManagement/Change.
            return null;
        }

        /// <summary>
        /// 人员下发
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("PersonsIssue")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        public IHttpActionResult PersonsIssue([FromBody] FacePersonsIssueClass RequestObj)
        {
            // Binds FacePersonsIssueClass, the body type PersonsRemove and PersonsAllRemove also
            // use.
            return null;
        }

        /// <summary>
        /// POST apis/FaceManagement/GetPersons takes no parameters and, like Query, admits ReadRole
        /// in addition to AdminRole and DeviceRole.
        /// </summary>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetPersons")]
        public IHttpActionResult GetPersons()
        {
            return null;
        }

        /// <summary>
        /// 人员指令下发下架
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("PersonsRemove")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult PersonsRemove([FromBody] FacePersonsIssueClass RequestObj)
        {
            // Shares PersonsIssue's FacePersonsIssueClass body and role list, so only the route
            // tells the two requests apart.
            return null;
        }

        /// <summary>
        /// 全部下架
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("PersonsAllRemove")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult PersonsAllRemove([FromBody] FacePersonsIssueClass RequestObj)
        {
            // Binds the same FacePersonsIssueClass body as PersonsIssue and PersonsRemove, and is
            // limited to the two write roles.
            return null;
        }

        /// <summary>
        /// 设备重载
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Reload")]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds GeneralIdDeleteClass exactly as Delete does.
            return null;
        }

    }
}
