/*
 * Declares add, delete and query POST endpoints under apis/LPRWhiteManagement for the plate
 * whitelist. Add binds LPRWhiteListData and Delete binds GeneralIdDeleteClass.
 */
using log4net;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/LPRWhiteManagement")]
    public class LPRWhiteListManagementController : ApiController
    {
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost, Route("Add")]
        public IHttpActionResult Add([FromBody] LPRWhiteListData RequestObj)
        {
            return null;
        }
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" }), HttpPost, Route("Delete")]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Query also lists ReadRole, unlike Add and Delete.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "DeviceRole" , "ReadRole" }), HttpPost, Route("Query")]
        public IHttpActionResult Query()
        {
            return null;
        }
    }
}
