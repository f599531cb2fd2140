using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Positions are guarded by PersonsRole like the staff endpoints, not by DeviceRole, and this
    /// controller has no Reload.
    /// </summary>
    [RoutePrefix("apis/PositionManagement")]
    public class PositionManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] PositionData RequestObj)
        {
            return null;
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// ReadRole may list positions but may not add, change or delete them.
        /// </summary>
        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            return null;
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] PositionData RequestObj)
        {
            return null;
        }
    }
}
