using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Web.Http;
namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/StepDeviceManagement")]
    public class StepDeviceManagementController : ApiController
    {
        /// <summary>
        /// Write actions admit AdminRole or DeviceRole. ReadRole is admitted only on Query.
        /// </summary>
        [Route("Add"),HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] StepDeviceData RequestObj)
        {
            return null;
        }
        [Route("Delete"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        [Route("Query"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            return null;
        }

        [Route("Change"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Change([FromBody] StepDeviceData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Reload takes the same body type as Delete, so clients send the same id payload to both.
        /// </summary>
        [Route("Reload"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
    }
}
