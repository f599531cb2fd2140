/*
 * Declares add, delete, query, change and reload POST endpoints under apis/LPRDeviceManagement for
 * licence plate recognition devices. Add and Change bind LPRDeviceData, Delete and Reload bind
 * GeneralIdDeleteClass, and Query takes no body parameter.
 */
using log4net;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Net.Http;
using System.Web.Http;
using static 隧道施工人员安全管理系统_WEB_.BLL.Builds.LPRBuilds;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/LPRDeviceManagement")]
    public class LPRDeviceManagementController : ApiController
    {
        [Route("Add"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Add([FromBody] LPRDeviceData RequestObj)
        {
            return null;
        }
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), Route("Delete"), HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Query is the only action here that also lists ReadRole; every write action lists just
        /// AdminRole and DeviceRole.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" , "ReadRole" }), HttpPost, Route("Query")]
        public IHttpActionResult Query()
        {
            return null;
        }
        [Route("Change"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Change([FromBody] LPRDeviceData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Reload binds the same GeneralIdDeleteClass body as Delete.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost, Route("Reload")]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
    }
}
