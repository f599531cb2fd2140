/*
 * Exposes add, delete and query endpoints for 3D map configuration under the route prefix
 * apis/Map3DConfiganagement. Each endpoint hands the request to a new Map3DConfigModel and wraps
 * its bool and error text in ResponsesData. The alias on the Map3DConfig using pins that name to
 * the type in the Data namespace, which is what Add binds its body to.
 */
using System.Collections.Generic;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using Map3DConfig = 隧道施工人员安全管理系统_WEB_.Data.Map3DConfig;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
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
            // Code 0 means the model reported success, and its ErrMessage is returned as Message
            // either way.
            bool ok = new Map3DConfigModel().Map3DConfigAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // Delete binds the shared GeneralIdDeleteClass body and echoes its RequestId.
            bool ok = new Map3DConfigModel().Map3DConfigRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // Query binds no body, so the reply has no RequestId. ReadRole is listed only on this
            // action.
            bool ok = new Map3DConfigModel().Map3DConfigQuery(out List<Map3DConfigInfo> Map3DConfigInfo, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = Map3DConfigInfo });
        }

    }
}
