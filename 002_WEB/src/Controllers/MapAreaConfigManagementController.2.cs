/*
 * Configures map areas and their subdomains through POST routes under apis/MapAreaManagement, with
 * add, change, query and remove actions for each of the two record kinds. Writes bind AreaData or
 * SubdomainData from the JSON body, removals bind a GeneralIdDeleteClass id object, and the
 * queries bind nothing. AdminRole is the only role listed everywhere except the two queries, which
 * also list ReadRole. The using for System.Runtime.CompilerServices lets most actions write the
 * short MethodImpl attribute, which means the same as the fully qualified form on the rest.
 */
using Common;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using System.Web.Http;
using TcpClass.Client;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// 地图区域配置的管理
    /// </summary>
    [RoutePrefix("apis/MapAreaManagement")]
    public class MapAreaConfigManagementController : System.Web.Http.ApiController
    {

        /// <summary>
        /// Add answers at apis/MapAreaManagement/Add and binds no body, unlike AddArea, which binds
        /// an AreaData.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Add()
        {
            return null;
        }

        /// <summary>
        /// 查询区域
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("QueryArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // The URL for Query comes from its route template, apis/MapAreaManagement/QueryArea,
            // so renaming the method leaves the URL unchanged.
            return null;
        }

        /// <summary>
        /// 增加区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("AddArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult AddArea([FromBody] AreaData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 修改区域
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("ChangeArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult ChangeArea([FromBody] AreaData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 删除区域操作
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("RemoveArea")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult RemoveArea([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // RemoveArea and RemoveSubdomain bind the same GeneralIdDeleteClass, so only the route
            // tells an area removal from a subdomain removal.
            return null;
        }


        /// <summary>
        /// 增加分区
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("AddSubdomain")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult AddSubdomain([FromBody] SubdomainData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// 修改数据操作分区
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("ChangeSubdomain")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult ChangeSubdomain([FromBody] SubdomainData RequestObj)
        {
            // ChangeSubdomain binds the same SubdomainData as AddSubdomain, just as AddArea and
            // ChangeArea share AreaData.
            return null;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("QuerySubdomain")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QuerySubdomain()
        {
            return null;
        }


        /// <summary>
        /// 删除分区操作
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("RemoveSubdomain")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult RemoveSubdomain([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

    }
}
