using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// The prefix is MapAreaManagement although the class is MapAreaConfigManagementController.
    /// Only AdminRole is listed on the write actions; DeviceRole appears on no action, and ReadRole
    /// appears only on the two queries.
    /// </summary>
    [RoutePrefix("apis/MapAreaManagement")]
    public class MapAreaConfigManagementController : ApiController
    {
        /// <summary>
        /// 添加区域和防疫子区域
        /// </summary>
        /// <returns></returns>
        [Route("Add")]
        [HttpPost]
         [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Add()
        {

            // Add binds no body, unlike AddArea and AddSubdomain, which take AreaData and
            // SubdomainData.
            return null;
        }
        /// <summary>
        /// 查询所有区域
        /// </summary>
        /// <returns></returns>
        [Route("QueryArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // The method is named Query, but its route is QueryArea, so there is no Query path
            // under this prefix.
            return null;
        }

        #region 区域业务
        /// <summary>
        /// 添加区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("AddArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult AddArea([FromBody] AreaData RequestObj)
        {
            // AddArea and ChangeArea share the AreaData body.
            return null;
        }
        /// <summary>
        /// 修改区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        [HttpPost]
        [Route("ChangeArea")]
        public IHttpActionResult ChangeArea([FromBody] AreaData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// 删除区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("RemoveArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult RemoveArea([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // RemoveArea keys on an id alone, through GeneralIdDeleteClass.
            return null;
        }
        #endregion
        #region 子域的各种基本操作，业务操作交给setting控制器

        /// <summary>
        /// 添加防疫子区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        [Route("AddSubdomain")]
        [HttpPost]
        public IHttpActionResult AddSubdomain([FromBody] SubdomainData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// 修改防疫子区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        [Route("ChangeSubdomain")]
        [HttpPost]
        public IHttpActionResult ChangeSubdomain([FromBody] SubdomainData RequestObj)
        {
            // AddSubdomain and ChangeSubdomain share the SubdomainData body.
            return null;
        }
        /// <summary>
        /// 查询防疫子区域
        /// </summary>
        /// <returns></returns>
        [Route("QuerySubdomain")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QuerySubdomain()
        {
            return null;
        }
        /// <summary>
        /// 删除防疫子区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("RemoveSubdomain")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        [HttpPost]
        public IHttpActionResult RemoveSubdomain([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // RemoveSubdomain, like RemoveArea, takes only an id through GeneralIdDeleteClass.
            return null;
        }
        #endregion
    }
}
