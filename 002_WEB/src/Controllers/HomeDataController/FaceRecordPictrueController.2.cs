/*
 * Declares two POST endpoints under apis/HomeData, GetFaceRecord and GetFaceRecord5, for face
 * records. Both take no body parameter and list AdminRole and ReadRole in ApiAuthorize.
 */
using log4net;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Net.Http;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class FaceRecordPictrueController : ApiController
    {
        [ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" })]
        [Route("GetFaceRecord"), HttpPost]
        public IHttpActionResult GetFaceRecord()
        {
            return null;
        }
        [ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" })]
        [Route("GetFaceRecord5"), HttpPost]
        public IHttpActionResult GetFaceRecord5()
        {
            return null;
        }
    }
}
