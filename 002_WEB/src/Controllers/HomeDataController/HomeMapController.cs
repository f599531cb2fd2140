using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    /// <summary>
    /// GetMapBase64 is the only GET here and carries no role list. Every other action is a
    /// role-checked POST.
    /// </summary>
    [RoutePrefix("apis/HomeData")]
    public class HomeMapController : ApiController
    {
        /// <summary>
        /// 获取 base64
        /// </summary>
        /// <returns></returns>
        [Route("GetMapBase64"), HttpGet]
        public HttpResponseMessage GetMapBase64()
        {
            return null;
        }
        //首页查询在线数量
        [Route("QueryOnlinePersons"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryOnlinePersons()
        {
            return null;
        }
        /// <summary>
        /// Manual entry and exit for persons and cars need AdminRole or PersonsRole. ReadRole
        /// covers only the query actions.
        /// </summary>
        [Route("ManualExport"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult ManualExport()
        {
            return null;
        }
        [Route("CarManualExport"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult CarManualExport()
        {
            return null;
        }
        [Route("ManualEntrancePerson"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult ManualEntrancePerson()
        {
            return null;
        }
        /// <summary>
        /// Clients call the URL spelled in the route, "ManualEntrancCar", not the method name.
        /// Renaming the method leaves the URL unchanged.
        /// </summary>
        [Route("ManualEntrancCar"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        //手动车辆进洞
        public IHttpActionResult ManualEntranceCar()
        {
            return null;
        }

        [Route("QueryPointBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryPointBase()
        {
            return null;
        }
        [Route("QueryVirtualStepDevice"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryVirtualStepDevice()
        {
            return null;
        }

        [Route("QueryGasBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryGasBase()
        {
            return null;
        }
        [Route("QueryFaceBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryFaceBase()
        {
            return null;
        }
        [Route("QueryStepBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryStepBase()
        {
            return null;
        }
        [Route("QueryOnlineCars"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryOnlineCars()
        {
            return null;
        }
    }
}
