/*
 * Exposes HTTP POST endpoints under apis/BeaconAnchorDeviceManagement for adding, deleting,
 * listing and changing beacon anchor devices. Each action creates a fresh BeaconAnchorDeviceModel
 * and calls one of its methods. That method reports success as a bool and puts its error text in
 * an out parameter. The action wraps the outcome in ResponsesData, with Code 0 on success and 1 on
 * failure. The write actions need AdminRole or DeviceRole, and Query also admits ReadRole.
 */
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using log4net;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
  [RoutePrefix("apis/BeaconAnchorDeviceManagement")]
  public class BeaconAnchorDeviceManagementController : ApiController
  {

    [HttpPost]
    [Route("Add")]
    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
    public IHttpActionResult Add([FromBody] BeaconAnchorDeviceData RequestObj)
    {
      bool ok = new BeaconAnchorDeviceModel().BeaconAnchorDeviceAdd(RequestObj, out string ErrMessage);
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
    }

    [HttpPost]
    [Route("Delete")]
    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
    public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
    {
      bool ok = new BeaconAnchorDeviceModel().BeaconAnchorDeviceRemove(RequestObj, out string ErrMessage);
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
    }


    [Route("Query")]
    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
    [HttpPost]
    public IHttpActionResult Query()
    {
      // Query takes no body, so its response carries no RequestId. The list filled in by the model
      // is returned as Data whether or not the call succeeded.
      bool ok = new BeaconAnchorDeviceModel().BeaconAnchorDeviceQuery(out List<BeaconAnchorDeviceDataInfo> BeaconAnchorDeviceDataInfo, out string ErrMessage);
      return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = BeaconAnchorDeviceDataInfo });
    }

    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
    [HttpPost]
    [Route("Change")]
    public IHttpActionResult Change([FromBody] PointingDeviceData RequestObj)
    {
      bool ok = new BeaconAnchorDeviceModel().BeaconAnchorDeviceChange(RequestObj, out string ErrMessage);
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });
    }
  }
}
