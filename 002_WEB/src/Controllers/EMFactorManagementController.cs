/*
 * Serves add, delete, query and change actions for EM factor records. Each action delegates to a
 * new EMFactorModel and returns a ResponsesData envelope, with Code 0 for success and 1 for
 * failure. Unlike the device lists, Query is narrowed to one device, chosen by a value read from
 * the query string.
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
    [RoutePrefix("apis/EMFactorManagement")]
    public class EMFactorManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] EMFactorData RequestObj)
        {
            // The bound body goes to the model unchanged; its RequestId is echoed so the caller
            // can match the reply to its request.
            bool Result = new EMFactorModel().EMFactorAdd(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new EMFactorModel().EMFactorRemove(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // The device Ip comes from the query string (?Ip=...), since Query binds no body.
            string Ip = Request.GetQueryNameValuePairs().FirstOrDefault(e => e.Key == "Ip").Value;
            // With no Ip key, FirstOrDefault yields a default KeyValuePair, so Ip is null and is
            // passed to EMFactorQuery as null; what that returns is decided in the model.
            bool Result = new EMFactorModel().EMFactorQuery(Ip, out List<EMFactorDataInfo> EMFactorDataInfo, out string ErrMessage);
            // RequestId is 0 because no request body is read.
            return Json(new ResponsesData { RequestId = 0, Code = Result ? 0 : 1, Message = ErrMessage, Data = EMFactorDataInfo });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "DeviceRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] EMFactorData RequestObj)
        {
            // Change has the same shape as Add: the model's bool becomes Code, and its text
            // becomes Message.
            bool Result = new EMFactorModel().EMFactorChange(RequestObj, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }
    }
}
