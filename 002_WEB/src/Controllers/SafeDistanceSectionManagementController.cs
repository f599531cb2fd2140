using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Add, Delete and Change list AdminRole and DeviceRole; Query and GetSafeDistance also list
    /// ReadRole. Every route is POST.
    /// </summary>
    [RoutePrefix("apis/SafeDistanceSectionManagement")]
    public class SafeDistanceSectionManagementController : ApiController
    {
        /// <summary>
        /// 添加安全距离
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Add")]
        public IHttpActionResult Add([FromBody] SafeDistanceSectionData RequestObj)
        {
            // Add and Change bind the same SafeDistanceSectionData body, so both accept one shape.
            return null;
        }
        /// <summary>
        /// 删除安全距离
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Delete")]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Delete keys on an id alone, through GeneralIdDeleteClass.
            return null;
        }
        /// <summary>
        /// 查询所有的距离
        /// </summary>
        /// <returns></returns>
        [Route("Query")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            return null;
        }
        /// <summary>
        /// 修改安全距离
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        [Route("Change")]
        public IHttpActionResult Change([FromBody] SafeDistanceSectionData RequestObj)
        {


            return null;
        }

        /// <summary>
        /// 查询限制安全距离，区域和距离对象数组，定位坐标传到后台，直接进行距离判断
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        [Route("GetSafeDistance")]
        public IHttpActionResult GetSafeDistance()
        {
            // GetSafeDistance binds no body parameter and lists the same roles as Query.
            return null;
        }


    }
}
