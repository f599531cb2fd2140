/*
 * Declares the POST endpoint apis/HomeData/GetGasMonitorValue for gas monitor values. It takes no
 * body parameter and lists AdminRole and ReadRole in ApiAuthorize.
 */
using log4net;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Net.Http;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class GasMonitorController : ApiController
    {
        [HttpPost]
        [ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" })]
        [Route("GetGasMonitorValue")]
        public IHttpActionResult GetGasMonitorValue()
        {
            return null;
        }
    }
}
