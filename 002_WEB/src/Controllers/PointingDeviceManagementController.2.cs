/*
 * Declares add, delete, query, change and reload POST endpoints under
 * apis/PointingDeviceManagement for pointing devices. Add and Change bind PointingDeviceData,
 * Delete and Reload bind GeneralIdDeleteClass, and Query takes no body parameter.
 */
using log4net;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Net.Http;
using System.Web.Http;


namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/PointingDeviceManagement")]
    public class PointingDeviceManagementController : ApiController
    {
        [Route("Add"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Add([FromBody] PointingDeviceData RequestObj)
        {
            return null;
        }
        [Route("Delete"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Query alone also lists ReadRole; every other action lists only AdminRole and DeviceRole.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" , "ReadRole" }), HttpPost, Route("Query")]
        public IHttpActionResult Query()
        {
            return null;
        }
        [Route("Change"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Change([FromBody] PointingDeviceData RequestObj)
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
