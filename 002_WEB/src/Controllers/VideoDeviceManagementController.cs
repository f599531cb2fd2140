using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;


namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Add and Delete list AdminRole and DeviceRole; Query and GetVideoUrl also list ReadRole. All
    /// four routes are POST.
    /// </summary>
    [RoutePrefix("apis/VideoDeviceManagement")]
    public class VideoDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加视频设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] VideoDeviceData RequestObj)
        {


            // Add binds VideoDeviceData. Delete keys on an id alone, through GeneralIdDeleteClass.
            return null;
        }
        /// <summary>
        /// 删除视频设备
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
        /// 查询所有视频设备
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        [Route("Query")]
        public IHttpActionResult Query()
        {
            return null;
        }

        /// <summary>
        /// 获取视频流地址
        /// </summary>
        /// <returns></returns>
        [Route("GetVideoUrl")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetVideoUrl()
        {
            // GetVideoUrl binds no body parameter and lists the same roles as Query.
            return null;
        }

    }
}
