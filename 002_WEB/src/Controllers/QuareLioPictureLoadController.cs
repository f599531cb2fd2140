using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Prefix is api, not apis as on every other controller here, and Subscription carries no
    /// ApiAuthorize role list.
    /// </summary>
    [RoutePrefix("api/QuareLio")]
    public class QuareLioPictureLoadController : ApiController
    {
        /// <summary>
        /// 云脉AI识别推送
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Subscription")]
        [HttpPost]
        public IHttpActionResult Subscription([FromBody] QuareLioFaceLoadPicture RequestObj)
        {
            return null;
        }
    }
}
