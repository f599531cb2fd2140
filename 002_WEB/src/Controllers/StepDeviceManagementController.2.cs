using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Every route here resolves under apis/StepDeviceManagement.
    /// </summary>
    [RoutePrefix("apis/StepDeviceManagement")]
    public class StepDeviceManagementController : ApiController
    {
        /// <summary>
        /// Writing calls need AdminRole or DeviceRole.
        /// </summary>
        [Route("Add"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Add([FromBody] StepDeviceData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Delete identifies the device only by the GeneralIdDeleteClass body.
        /// </summary>
        [Route("Delete"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
        /// <summary>
        /// ReadRole is accepted only for Query, which is a POST like the other calls.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" }), Route("Query"), HttpPost]
        public IHttpActionResult Query()
        {
            return null;
        }
        [Route("Change"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Change([FromBody] StepDeviceData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Reload uses the same id body and roles as Delete.
        /// </summary>
        [Route("Reload"), ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
    }
}
