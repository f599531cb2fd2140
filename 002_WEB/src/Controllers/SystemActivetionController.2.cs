/*
 * Provides the machine-code and activation steps as two POST routes,
 * apis/SystemActivetion/GetMachineCode and apis/SystemActivetion/Activetion. Neither route binds a
 * body or carries an ApiAuthorize attribute. The class names its base as ApiController through the
 * System.Web.Http using, where the other controllers write the fully qualified name.
 */
using System.Web;
using System.Web.Http;
using Common;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/SystemActivetion")]
    public class SystemActivetionController : ApiController
    {
        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("GetMachineCode")]
        public IHttpActionResult GetMachineCode()
        {
            return null;
        }


        /// <summary>
        /// 执行激活
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("Activetion")]
        public IHttpActionResult Activetion()
        {
            return null;
        }

    }
}
