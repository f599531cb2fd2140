using System.Net.Http;
using System.Web.Http;
using Dapper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class WarningNoticeController : ApiController
    {
        [Route("GetWarningNotice")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetWarningNotice()
        {
            return null;
        }
        [Route("GetUndisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetUndisposedWarningNotice100()
        {
            return null;
        }
        [Route("GetDisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetDisposedWarningNotice100()
        {
            return null;
        }
        [Route("DisposeWarningNotice")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "NoticeDisposeRole" })]
        [HttpPost]
        public IHttpActionResult DisposeWarningNotice()
        {
            return null;
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "NoticeDisposeRole" })]
        [Route("DisposeAllWarningNotice")]
        [HttpPost]
        public IHttpActionResult DisposeAllWarningNotice()
        {
            return null;
        }
    }
}
