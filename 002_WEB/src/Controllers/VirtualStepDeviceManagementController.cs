/*
 * Exposes POST endpoints under apis/VirtualStepDeviceManagement to add, delete, query and change
 * virtual step devices through a new VirtualStepDeviceModel per request. After a successful add,
 * delete or change it re-runs SafeDistanceStatistics.Init, the same call the safe-distance section
 * controller makes after its own writes. A failed write skips that call. Query also lists ReadRole
 * and triggers no re-init.
 */
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/VirtualStepDeviceManagement")]
    public class VirtualStepDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加虚拟挡位设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Add")]
        public IHttpActionResult Add([FromBody] VirtualStepDeviceData RequestObj)
        {
            bool ok = new VirtualStepDeviceModel().VirtualStepDeviceAdd(RequestObj, out string ErrMessage);
            // Init runs only when the model reports success. Otherwise the reply carries the
            // model's error and nothing is refreshed.
            if (ok)
                SafeDistanceStatistics.Init();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 删除虚拟挡位设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Delete")]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Delete binds the shared GeneralIdDeleteClass body and applies the same success-only
            // re-init.
            bool ok = new VirtualStepDeviceModel().VirtualStepDeviceRemove(RequestObj, out string ErrMessage);
            if (ok)
                SafeDistanceStatistics.Init();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        [Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // The list is returned as Data even when ok is false. There is no RequestId, since
            // Query binds no body.
            bool ok = new VirtualStepDeviceModel().VirtualStepDeviceQuery(out List<VirtualStepDeviceDataInfo> list, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = list });
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] VirtualStepDeviceData RequestObj)
        {
            // Change takes the same VirtualStepDeviceData shape as Add, and a successful change
            // re-runs Init like the other writes.
            bool ok = new VirtualStepDeviceModel().VirtualStepDeviceChange(RequestObj, out string ErrMessage);
            if (ok)
                SafeDistanceStatistics.Init();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        }
}
