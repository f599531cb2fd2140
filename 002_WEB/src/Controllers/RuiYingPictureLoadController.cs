using 隧道施工人员安全管理系统_WEB_.Data;
using System.Net.Http;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Camera routes use the "api/" prefix, not "apis/", and carry no ApiAuthorize role list.
    /// </summary>
    [RoutePrefix("api/RuiYing")]
    public class RuiYingPictureLoadController : ApiController
    {
        /// <summary>
        /// Web API binds only one [FromBody] parameter, so the picture payload must stay a single
        /// object.
        /// </summary>
        [Route("Subscription"), HttpPost]
        public IHttpActionResult Subscription([FromBody] RuiYingFaceLoadPicture RequestObj)
        {
            return null;
        }
        [Route("HeartBeat"), HttpGet]
        public IHttpActionResult HeartBeat()
        {
            return null;
        }
    }
}
