/*
 * Exposes POST endpoints under apis/SafeDistanceSectionManagement for safe-distance sections. Add,
 * Delete and Change write through a new SafeDistanceSectionModel and re-run
 * SafeDistanceStatistics.Init only when the model reports success. Query reads through the model,
 * filtered by a BaseId taken from the query string. GetSafeDistance skips the model and reads the
 * static SafeDistanceStatistics.SafeDistanceSectionList directly.
 */
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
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
            bool ok = new SafeDistanceSectionModel().SafeDistanceSectionAdd(RequestObj, out string ErrMessage);
            // Unlike the map area controller, a failed write leaves SafeDistanceStatistics alone,
            // because Init runs only on success.
            if (ok)
                SafeDistanceStatistics.Init();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // Delete follows the same rule: Init re-runs only after the model confirms the
            // removal.
            bool ok = new SafeDistanceSectionModel().SafeDistanceSectionRemove(RequestObj, out string ErrMessage);
            if (ok)
                SafeDistanceStatistics.Init();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // TryParse leaves BaseId at 0 when the key is missing or not a number. So ?BaseId=abc
            // and no BaseId both pass 0 to the model, while ?BaseId=12 passes 12.
            int.TryParse(Request.GetQueryNameValuePairs().FirstOrDefault(p => p.Key == "BaseId").Value, out int BaseId);
            bool ok = new SafeDistanceSectionModel().SafeDistanceSectionQuery(BaseId, out List<SafeDistanceSectionDataInfo> list, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = list });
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
            // Change re-runs Init after success, as Add and Delete do, so all three writes refresh
            // the statistics the same way.
            bool ok = new SafeDistanceSectionModel().SafeDistanceChange(RequestObj, out string ErrMessage);
            if (ok)
                SafeDistanceStatistics.Init();
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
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
            // Each current section as one item: Area is its start-end range, Base its distance,
            // Anchor1 its warning distance.
            List<GeneralSafaDistanceData> list = SafeDistanceStatistics.SafeDistanceSectionList.Select(s => new GeneralSafaDistanceData
            {
                Id = s.Id,
                Name = s.SectionName,
                Area = $"{s.SectionStartLocation}-{s.SectionEndLocation}",
                Base = s.SectionDistance,
                Anchor1 = s.SectionWarnDistance,
            }).ToList();
            // Code is fixed at 0 because nothing here reports failure, and with no sections Data
            // is an empty list. For example, a section from 100 to 250 gives Area "100-250", the
            // two locations joined by a hyphen.
            return Json(new ResponsesData { Code = 0, Message = "", Data = list });
        }


    }
}
