/*
 * Exposes POST endpoints under apis/KeyAlarmDeviceManagement that add, delete, query and change
 * key alarm devices. Each action creates a new KeyAlarmDeviceModel and calls one method that
 * reports success as a bool and an error through an out string. That result is mapped into
 * ResponsesData as Code 0 or 1, with the error as Message. Unlike the branch controller, none of
 * these actions writes an operation log.
 */
using System.Collections.Generic;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/KeyAlarmDeviceManagement")]
    public class KeyAlarmDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] KeyAlarmDeviceData RequestObj)
        {

            // RequestId comes from the bound body and is echoed back unchanged.
            bool ok = new KeyAlarmDeviceModel().KeyAlarmDeviceAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Delete")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {

            // Delete binds GeneralIdDeleteClass rather than KeyAlarmDeviceData, and the model
            // works from that body.
            bool ok = new KeyAlarmDeviceModel().KeyAlarmDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        [Route("Query")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {

            // Query is the only action here that also lists ReadRole. It sends the list as Data
            // and sets no RequestId, since it binds no body.
            bool ok = new KeyAlarmDeviceModel().KeyAlarmDeviceQuery(out List<KeyAlarmDeviceDataInfo> KeyAlarmDeviceDataInfo, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = KeyAlarmDeviceDataInfo });
        }

        /// <summary>
        /// 修改重点报警设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] KeyAlarmDeviceData RequestObj)
        {


            // Change takes the same KeyAlarmDeviceData body as Add, and the reply follows the same
            // Code and Message mapping.
            bool ok = new KeyAlarmDeviceModel().KeyAlarmDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

    }
}
