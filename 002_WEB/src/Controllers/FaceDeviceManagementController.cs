/*
 * Manages face devices in two layers. Device records are added, deleted, listed and changed
 * through a new FaceDeviceModel per request. The persons held on a device are issued, read and
 * removed through the static FaceDeviceInit, which also reloads the devices. The person actions
 * name a device by SerialNo and persons by PersonWno, both taken from a FacePersonsIssueClass
 * body. GetPersons is the exception: it reads SerialNo from the query string. Each action replies
 * with ResponsesData, using Code 0 on success and 1 on failure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Device.FaceDevice;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/FaceManagement")]
    public class FaceDeviceManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] FaceDeviceData RequestObj)
        {
            // A new model per request means no model state carries over between calls; outcome and
            // message come straight from the model.
            bool Result = new FaceDeviceModel().FaceDeviceAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new FaceDeviceModel().FaceDeviceRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // RequestId is 0 since Query reads no body; the device list goes out in Data.
            bool Result = new FaceDeviceModel().FaceDeviceQuery(out List<FaceDeviceDataInfo> FaceDeviceDataInfo, out string ErrMessage);
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = FaceDeviceDataInfo });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] FaceDeviceData RequestObj)
        {
            bool Result = new FaceDeviceModel().FaceDeviceChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("PersonsIssue")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult PersonsIssue([FromBody] FacePersonsIssueClass RequestObj)
        {
            // The body's SerialNo and PersonWno are handed to FaceDeviceInit.FaceIssue as they
            // stand, and its bool and message form the reply.
            bool Result = FaceDeviceInit.FaceIssue(RequestObj.SerialNo, RequestObj.PersonWno, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("GetPersons")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetPersons()
        {
            // The device comes from the query string (?SerialNo=...), since GetPersons binds no body.
            string SerialNo = Request.GetQueryNameValuePairs().FirstOrDefault(e => e.Key == "SerialNo").Value ?? "";
            // A missing SerialNo reaches FaceDeviceInit as an empty string rather than null; the
            // persons come back as a string array in Data.
            bool Result = FaceDeviceInit.GetPersons(SerialNo, out string[] GetFacePersons, out string ErrMessage);
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = GetFacePersons });
        }

        [Route("PersonsRemove")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult PersonsRemove([FromBody] FacePersonsIssueClass RequestObj)
        {
            // Removal takes the same body type as issuing, so the caller sends SerialNo plus
            // PersonWno here too.
            bool Result = FaceDeviceInit.PersonsRemove(RequestObj.SerialNo, RequestObj.PersonWno, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("PersonsAllRemove")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult PersonsAllRemove([FromBody] FacePersonsIssueClass RequestObj)
        {
            // Only SerialNo is passed on; any PersonWno in the body is not read by this action.
            bool Result = FaceDeviceInit.PersonsAllRemove(RequestObj.SerialNo, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Reload")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Reload([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // ReloadDevice takes no arguments, so the body only supplies RequestId and may be
            // absent.
            bool Result = FaceDeviceInit.ReloadDevice();
            // No Message is set here, so the reply carries only RequestId and Code.
            return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = Result ? 0 : 1 });
        }
    }
}
