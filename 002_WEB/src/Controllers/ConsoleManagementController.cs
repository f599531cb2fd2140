/*
 * Drives the message console: notices pushed to selected devices and key alarms sent to selected
 * groups, all limited to AdminRole. Each endpoint passes the request's selections to static state
 * in ConsoleStatistics or KeyAlarmStatistics. It answers with ResponsesData, Code 0 on success or
 * 1 with a Chinese error text otherwise. A missing body is answered with RequestId 0 instead of
 * being rejected.
 */
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;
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
      // Always reports success, and the body is read only for its RequestId. The device list
      // returned by ConsoleStatistics.GetNoticeSuccessDevice is sent as Data.
      return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 0, Message = "", Data = ConsoleStatistics.GetNoticeSuccessDevice() });
    }

    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [HttpPost]
    [Route("SetNotice")]
    public IHttpActionResult SetNotice([FromBody] NoticeInfoData RequestObj)
    {
      // SelectType and SelectMode are narrowed to byte before SetNotice is called. Any false
      // result from SetNotice is reported with the same no-device-selected message, whatever
      // caused it.
      if (RequestObj == null || !ConsoleStatistics.SetNotice(RequestObj.SelectDevice, (byte)RequestObj.SelectType, (byte)RequestObj.SelectMode, RequestObj.SelectTime))
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "未选择设备" });
      }
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "" });
    }


    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [HttpPost]
    [Route("ClearNotice")]
    public IHttpActionResult ClearNotice([FromBody] GeneralIdDeleteClass RequestObj)
    {
      if (RequestObj == null || !ConsoleStatistics.ClearNotice(RequestObj.IdList))
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "未选择设备" });
      }
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "" });
    }

    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [HttpPost]
    [Route("SetKeyAlarm")]
    public IHttpActionResult SetKeyAlarm([FromBody] KeyAlarmInfoData RequestObj)
    {
      // A null or empty group list is refused here, so KeyAlarmStatistics is never called without
      // at least one group.
      if (RequestObj?.SelectGroup == null || RequestObj.SelectGroup.Count == 0)
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "未选择分组" });
      }
      KeyAlarmStatistics.SetKeyAlarm(RequestObj.SelectGroup, RequestObj.AlarmCount, RequestObj.AlarmText);
      // The control data returned is the entry for KeyAlarmStatistics.SequenceId as read after
      // SetKeyAlarm has run.
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = KeyAlarmStatistics.KeyAlarmControlData[KeyAlarmStatistics.SequenceId] });
    }

    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    [Route("StopKeyAlarm")]
    [HttpPost]
    public IHttpActionResult StopKeyAlarm([FromBody] KeyAlarmInfoData RequestObj)
    {
      if (RequestObj?.SelectGroup == null || RequestObj.SelectGroup.Count == 0)
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "未选择分组" });
      }
      KeyAlarmStatistics.StopKeyAlarm(RequestObj.SelectGroup);
      // As in SetKeyAlarm, Data is the entry for SequenceId, here read from
      // StopKeyAlarmControlData after StopKeyAlarm has run.
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = KeyAlarmStatistics.StopKeyAlarmControlData[KeyAlarmStatistics.SequenceId] });
    }
  }
}
