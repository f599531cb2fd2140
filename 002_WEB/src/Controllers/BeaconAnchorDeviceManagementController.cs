using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
  /// <summary>
  /// Attribute routing gives full paths such as apis/BeaconAnchorDeviceManagement/Add, and every
  /// action accepts only POST.
  /// </summary>
  [RoutePrefix("apis/BeaconAnchorDeviceManagement")]
  public class BeaconAnchorDeviceManagementController : ApiController
  {

    [HttpPost]
    [Route("Add")]
    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
    public IHttpActionResult Add([FromBody] BeaconAnchorDeviceData RequestObj)
    {
      return null;
    }

    [HttpPost]
    [Route("Delete")]
    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
    public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
    {
      return null;
    }


    /// <summary>
    /// Query takes no body yet is still POST. ReadRole may call it but not Add, Delete or Change.
    /// </summary>
    [Route("Query")]
    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
    [HttpPost]
    public IHttpActionResult Query()
    {
      return null;
    }

    [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
    [HttpPost]
    [Route("Change")]
    public IHttpActionResult Change([FromBody] PointingDeviceData RequestObj)
    {
      return null;
    }
  }
}
