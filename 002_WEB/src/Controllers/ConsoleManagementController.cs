using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using Newtonsoft.Json;
using System.Web;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{ 
  /// <summary>
  /// Message console function
  /// </summary>
  [RoutePrefix("apis/ConsoleManagement")]
  public class ConsoleManagementController : ApiController
  {
    /// <summary>
    /// Obtain notification information
    /// </summary>
    [HttpPost]
    [ApiAuthorize(roles = new string[] { "AdminRole"})]
    [Route("GetOnNotice")]
    public IHttpActionResult GetOnNotice([FromBody] GeneralParameterlessRequest RequestObj)
    {
      return null;
    }

    /// <summary>
    /// Every action in this controller, including the read-only GetOnNotice, requires AdminRole.
    /// </summary>
    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [HttpPost]
    [Route("SetNotice")]
    public IHttpActionResult SetNotice([FromBody] NoticeInfoData RequestObj)
    {
      return null;
    }


    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [HttpPost]
    [Route("ClearNotice")]
    public IHttpActionResult ClearNotice([FromBody] GeneralIdDeleteClass RequestObj)
    {
      return null;
    }

    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [HttpPost]
    [Route("SetKeyAlarm")]
    public IHttpActionResult SetKeyAlarm([FromBody] KeyAlarmInfoData RequestObj)
    {
      return null;
    }

    /// <summary>
    /// StopKeyAlarm uses the same KeyAlarmInfoData body as SetKeyAlarm.
    /// </summary>
    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [Route("StopKeyAlarm")]
    [HttpPost]
    public IHttpActionResult StopKeyAlarm([FromBody] KeyAlarmInfoData RequestObj)
    {
      return null;
    }
  }
}
