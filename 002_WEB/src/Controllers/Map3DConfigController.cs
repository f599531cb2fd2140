using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DataBaseAssisstance;
using 隧道施工人员安全管理系统_WEB_.ServiceAssistance;
using Map3DConfig = 隧道施工人员安全管理系统_WEB_.Data.Map3DConfig;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Clients address this exact spelling, Map3DConfiganagement, not the class name
    /// Map3DConfigController; changing the prefix changes the URL.
    /// </summary>
    [RoutePrefix("apis/Map3DConfiganagement")]
    public class Map3DConfigController : ApiController
    {
        /// <summary>
        /// 添加3D地图配置
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] Map3DConfig RequestObj)
        {
            // RequestObj is Data.Map3DConfig, the type pinned by the using alias at the top of
            // this file.
            return null;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Delete")]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {

            return null;
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Query is the only action here that lists ReadRole.
            return null;
        }

    }
}
