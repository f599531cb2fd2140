using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Neither action carries ApiAuthorize, though the AuthAttributes namespace is imported; both
    /// bind no body and are POST only.
    /// </summary>
    [RoutePrefix("apis/SystemActivetion")]
    public class SystemActivetionController : ApiController
    {
        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("GetMachineCode")]
        public IHttpActionResult GetMachineCode()
        {
            return null;
        }

        /// <summary>
        /// 系统激活
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("Activetion")]
        public IHttpActionResult Activetion()
        {
            return null;
        }
    }
}
