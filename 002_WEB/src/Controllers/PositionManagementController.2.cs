/*
 * Declares add, delete, query and change POST endpoints under apis/PositionManagement for
 * positions. Add and Change bind PositionData and Delete binds GeneralIdDeleteClass.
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
    [RoutePrefix("apis/PositionManagement")]
    public class PositionManagementController : ApiController
    {
        /// <summary>
        /// Position actions list PersonsRole rather than DeviceRole beside AdminRole.
        /// </summary>
        [Route("Add"), ApiAuthorize(Roles = new string[] { "AdminRole", "PersonsRole" }), HttpPost]
        public IHttpActionResult Add([FromBody] PositionData RequestObj)
        {
            return null;
        }
        [Route("Delete"), ApiAuthorize(Roles = new string[] { "AdminRole", "PersonsRole" }), HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Query also lists ReadRole, unlike the write actions.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "PersonsRole", "ReadRole" }), HttpPost, Route("Query")]
        public IHttpActionResult Query()
        {
            return null;
        }
        [Route("Change"), ApiAuthorize(Roles = new string[] { "AdminRole", "PersonsRole" }), HttpPost]
        public IHttpActionResult Change([FromBody] PositionData RequestObj)
        {
            return null;
        }
    }
}
