using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Factors use DeviceRole like the device controllers, so that one role grants write access to
    /// both.
    /// </summary>
    [RoutePrefix("apis/EMFactorManagement")]
    public class EMFactorManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] EMFactorData RequestObj)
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
        /// ReadRole is accepted on this listing but on none of the write actions.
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
        public IHttpActionResult Change([FromBody] EMFactorData RequestObj)
        {
            return null;
        }
    }
}
