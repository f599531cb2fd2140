/*
 * Exposes POST endpoints under apis/AccessDeviceManagement for access-control devices. Add,
 * Delete, Query and Change each go to a new AccessDeviceModel per request. Reload, RemoveAllCard
 * and CardIssue act on the static AccessDeviceInit and its AoPoSdkList instead. Every action
 * answers with ResponsesData: Code 0 on success, 1 on failure, and the callee's error text as
 * Message. The write actions list AdminRole and DeviceRole in ApiAuthorize, and Query also lists
 * ReadRole.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Device.AccessDevice;
using 隧道施工人员安全管理系统_WEB_.Device.AccessDevice.AoPuAccessController;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/AccessDeviceManagement")]
    public class AccessDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        [Route("Add")]
        public IHttpActionResult Add([FromBody] AccessDeviceData RequestObj)
        {
            // The model reports failure through the bool and fills ErrMessage through the out
            // parameter, which becomes Message. RequestId is echoed from the bound body so the
            // caller can pair the reply with its request.
            bool ok = new AccessDeviceModel().AccessDeviceAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }

        /// <summary>
        /// 删除设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Delete")]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool ok = new AccessDeviceModel().AccessDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 查询设备
        /// </summary>
        /// <returns></returns>
        [Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // The device list and the error both come back through out parameters, and the list is
            // sent as Data whatever ok is. No RequestId is set because Query binds no body.
            bool ok = new AccessDeviceModel().AccessDeviceQuery(out List<AccessDeviceDataInfo> AccessDeviceDataInfo, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = AccessDeviceDataInfo });
        }
        /// <summary>
        /// 修改设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        [Route("Change")]
        public IHttpActionResult Change([FromBody] AccessDeviceData RequestObj)
        {
            bool ok = new AccessDeviceModel().AccessDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 重新下发设备信息
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Reload")]
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Reload goes to the static AccessDeviceInit rather than the model. A false result is
            // reported with a fixed message instead of one supplied by the callee.
            bool ok = AccessDeviceInit.ReloadDevice();
            // The null-conditional chain lets the call run with no body at all, echoing RequestId
            // 0 in that case.
            return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = ok ? 0 : 1, Message = ok ? "" : "数据库读取失败" });
        }

        /// <summary>
        /// 清空全部人员卡片
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("RemoveAllCard")]
        [HttpPost]
        public IHttpActionResult RemoveAllCard()
        {
            List<string> Errors = new List<string>();
            // ToList makes the loop walk a copy of the shared device list rather than the list
            // itself. A failing device only adds its message, and the loop goes on, so one bad
            // reader does not stop the rest.
            foreach (AoPoSdk Sdk in AccessDeviceInit.AoPoSdkList.ToList())
            {
                if (!AccessDeviceInit.RemoveCard(Sdk.SerialNo, out string ErrMessage)) Errors.Add(ErrMessage);
            }
            // Code is 1 if any device failed, and the messages are joined with semicolons. For
            // example, two failures reporting a and b give Message "a;b". With no devices the
            // reply is Code 0 with an empty Message.
            return Json(new ResponsesData { Code = Errors.Count == 0 ? 0 : 1, Message = string.Join(";", Errors) });
        }
        /// <summary>
        /// 读卡器下发信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("CardIssue")]
        public IHttpActionResult CardIssue()
        {
            List<string> Errors = new List<string>();
            foreach (AoPoSdk Sdk in AccessDeviceInit.AoPoSdkList.ToList())
            {
                // The card index restarts at 1 for every device, so each reader gets the same
                // numbering.
                int index = 0;
                // Ordering by Id keeps the numbering stable between runs. For example, persons
                // with Ids 7, 3 and 9 are sent as 3, 7, 9 with indexes 1, 2 and 3.
                foreach (PersonsInfo Person in PersonsStatistics.PersonsList.Values.OrderBy(p => p.Id))
                {
                    index++;
                    if (!AccessDeviceInit.AddCard(Sdk.SerialNo, index, Person.Name, Person.CardId, out string ErrMessage))
                    {
                        Errors.Add(ErrMessage);
                        // The first failure skips that device's remaining persons, and the outer
                        // loop moves on to the next device, so at most one error is recorded per
                        // device. In the example above, if index 2 fails, person 9 is never sent
                        // to that reader.
                        break;
                    }
                }
            }
            // An empty person list sends nothing and returns Code 0. Like RemoveAllCard, this
            // reply carries no RequestId.
            return Json(new ResponsesData { Code = Errors.Count == 0 ? 0 : 1, Message = string.Join(";", Errors) });
        }


    }
}
