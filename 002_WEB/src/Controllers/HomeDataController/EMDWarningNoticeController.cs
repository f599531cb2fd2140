using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using MySql.Data.MySqlClient;
using System.Web;
using Newtonsoft.Json.Linq;
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class EMDWarningNoticeController : ApiController
    {
        [Route("GetEMDWarningNotice")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetWarningNotice()
        {
            return null;
        }
        [Route("GetEMDUndisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetEMDUndisposedWarningNotice100()
        {
            return null;
        }
        [Route("GetEMDDisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetEMDDisposedWarningNotice100()
        {
            return null;
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "NoticeDisposeRole" })]
        [Route("EMDDisposeAllWarningNotice")]
        [HttpPost]
        public IHttpActionResult EMDDisposeAllWarningNotice()
        {
            return null;
        }
    }
}
