/*
 * Exposes POST endpoints under apis/VideoDeviceManagement to add, delete and query video devices
 * through a new VideoDeviceModel, and to build a stream address for one device through a new
 * VideoDeviceInit. Each call returns a bool that is mapped to Code 0 or 1, with its error text as
 * Message. Writes list AdminRole and DeviceRole, and the two reads also list ReadRole.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;


namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/VideoDeviceManagement")]
    public class VideoDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加视频设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] VideoDeviceData RequestObj)
        {
            // RequestId is echoed from the bound body, and Result decides Code.
            bool Result = new VideoDeviceModel().VideoDeviceAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }
        /// <summary>
        /// 删除视频设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [HttpPost]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        [Route("Delete")]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new VideoDeviceModel().VideoDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        /// <summary>
        /// 查询所有视频设备
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        [Route("Query")]
        public IHttpActionResult Query()
        {
            bool Result = new VideoDeviceModel().VideoDeviceQuery(out List<VideoDeviceDataInfo> VideoDeviceDataInfo, out string ErrMessage);
            // Query binds no body, so RequestId is set to 0 explicitly.
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = VideoDeviceDataInfo });
        }

        /// <summary>
        /// 获取视频流地址
        /// </summary>
        /// <returns></returns>
        [Route("GetVideoUrl")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetVideoUrl()
        {
            // The device Id is read from the query string, and a missing or non-numeric value
            // leaves Id at 0, which is still passed on. So ?Id=5 asks for device 5, and ?Id=x asks
            // for device 0.
            int.TryParse(Request.GetQueryNameValuePairs().FirstOrDefault(q => q.Key == "Id").Value, out int Id);
            // VideoDeviceInit is named by its namespace, since no using covers it, and a new
            // instance is made per call. The address comes back through the Url out parameter and
            // is sent as Data, even when Result is false.
            bool Result = new Device.VideoMonitorDevice.VideoDeviceInit().CreateFlvUrl(Id, out string Url, out string ErrMessage);
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = Url });
        }

    }
}
