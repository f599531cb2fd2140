using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DataBaseAssisstance;
using 隧道施工人员安全管理系统_WEB_.ServiceAssistance;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Department actions list AdminRole and PersonsRole, not DeviceRole; Query alone adds
    /// ReadRole. Every route is POST.
    /// </summary>
    [RoutePrefix("apis/BranchManagement")]
    public class BranchManagementController : ApiController
    {
        /// <summary>
        /// 添加部门
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [Route("Add")]
        public IHttpActionResult Add([FromBody] BranchData RequestObj)
        {

            // Add and Change bind the same BranchData body.
            return null;
        }
        /// <summary>
        /// 删除部门
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Delete keys on an id alone, through GeneralIdDeleteClass.
            return null;
        }

        /// <summary>
        /// 查询部门
        /// </summary>
        /// <returns></returns>
        [Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            return null;
        }

        /// <summary>
        /// 修改部门
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        [Route("Change")]
        [HttpPost]
        public IHttpActionResult Change([FromBody] BranchData RequestObj)
        {
            return null;
        }
    }
}
