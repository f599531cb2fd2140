/*
 * Exposes POST endpoints under apis/MapAreaManagement that create, change and remove areas and
 * their subdomains, plus a bulk Add that takes the map configuration as raw JSON. Each call goes
 * through a new MapAreaModel. After every write, the private Reload re-runs LocationQuery.Init and
 * then AreaSubdomainStatistics.Init before the reply is sent; the two query actions skip that
 * step. Writes list only AdminRole, and the queries add ReadRole.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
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
            // SubdomainData: the raw body is the map configuration JSON.
            string Data = Request.Content.ReadAsStringAsync().Result;
            // Reading with .Result blocks the request thread until the whole body has been read.
            // The string goes to the model as is, and it is empty if nothing was posted.
            bool ok = new MapAreaModel().MapAreaAdd(Data, out string ErrMessage);
            // Reload runs even when ok is false, so both Init calls re-run after a failed write
            // too. The reply is only sent once they have returned.
            Reload();
            // With no bound body object, this reply carries no RequestId.
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage });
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
            // The route is QueryArea although the method is named Query, so clients must post to
            // apis/MapAreaManagement/QueryArea.
            bool ok = new MapAreaModel().AreaQuery(out List<AreaDataInfo> AreaDataInfo, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = AreaDataInfo });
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
            // As with every write in this controller, Reload follows the model call whatever its
            // result.
            bool ok = new MapAreaModel().AddArea(RequestObj, out string ErrMessage);
            Reload();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            bool ok = new MapAreaModel().ChangeArea(RequestObj, out string ErrMessage);
            Reload();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // RemoveArea binds the shared GeneralIdDeleteClass body, and Reload runs afterwards as
            // for the other writes.
            bool ok = new MapAreaModel().RemoveArea(RequestObj, out string ErrMessage);
            Reload();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // Subdomain writes follow the same pattern as area writes: the model call, then Reload
            // regardless of ok, then the reply with the echoed RequestId.
            bool ok = new MapAreaModel().AddSubdomain(RequestObj, out string ErrMessage);
            Reload();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            bool ok = new MapAreaModel().ChangeSubdomain(RequestObj, out string ErrMessage);
            Reload();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // FirstOrDefault yields a default pair when SuperiorArea is missing, so its Value is
            // null and null goes to the model. With ?SuperiorArea=A1 the string A1 is passed.
            string SuperiorArea = Request.GetQueryNameValuePairs().FirstOrDefault(p => p.Key == "SuperiorArea").Value;
            // In this model call the out list comes first and the SuperiorArea filter second,
            // unlike the other query methods, which take only out parameters.
            bool ok = new MapAreaModel().QuerySubdomain(out List<SubdomainDataInfo> SubdomainDataInfo, SuperiorArea, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = SubdomainDataInfo });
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
            bool ok = new MapAreaModel().RemoveSubdomain(RequestObj, out string ErrMessage);
            Reload();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        #endregion

        /// <summary>
        /// 区域和子域改动后刷新内存中的子域和地图配置
        /// </summary>
        private static void Reload()
        {
            // Both are static calls, run in this order, and neither result is checked, so a
            // failure inside them does not change the reply's Code.
            LocationQuery.Init();
            AreaSubdomainStatistics.Init();
        }
    }
}
