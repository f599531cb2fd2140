using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// This controller has the same action set as the other device controllers. Writes need
    /// AdminRole or DeviceRole, and Query adds ReadRole.
    /// </summary>
    [RoutePrefix("apis/LPRDeviceManagement")]
    public class LPRDeviceManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] LPRDeviceData RequestObj)
        {
            return null;
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// This is a POST with no body parameter, so nothing is bound from the request.
        /// </summary>
        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            return null;
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] LPRDeviceData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// Reload takes only an id, the same payload as Delete.
        /// </summary>
        [Route("Reload")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
    }
}
