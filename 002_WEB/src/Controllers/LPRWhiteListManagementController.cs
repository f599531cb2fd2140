using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// The prefix says LPRWhiteManagement while the class says LPRWhiteListManagement. Routes
    /// follow the prefix, so renaming the class changes no URL.
    /// </summary>
    [RoutePrefix("apis/LPRWhiteManagement")]
    public class LPRWhiteListManagementController : ApiController
    {
        /// <summary>
        /// Allow-list entries are written under DeviceRole, not PersonsRole.
        /// </summary>
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] LPRWhiteListData RequestObj)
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
        public IHttpActionResult Change([FromBody] LPRWhiteListData RequestObj)
        {
            return null;
        }
    }
}
