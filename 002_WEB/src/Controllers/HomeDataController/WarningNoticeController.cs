/*
 * Serves general warning notices under apis/HomeData. It offers a time- and disposal-filtered
 * query, the latest 100 undisposed or disposed notices, disposing one notice by id, and disposing
 * all notices. Every action creates a fresh WarningNoticeModel, which returns a success flag and
 * an error message. Queries are wrapped by HomeDataExtralClass.QueryReply. Both dispose actions
 * write an operation-log entry with the real outcome before replying with an ApiErrorClass.
 */
using System.Net.Http;
using System.Web.Http;
using Dapper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class WarningNoticeController : ApiController
    {
        [Route("GetWarningNotice")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetWarningNotice()
        {
            // Count, Dispose, StartTime and EndTime are read from the query string and passed to
            // the model, which applies the filter.
            bool ok = new WarningNoticeModel().QueryWarningNoticeSelectTime(out var WarningNoticeData, Request.QueryInt("Count"), Request.QueryInt("Dispose"),
                Request.QueryValue("StartTime"), Request.QueryValue("EndTime"), out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, WarningNoticeData, ErrMessage));
        }
        [Route("GetUndisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetUndisposedWarningNotice100()
        {
            // The count is fixed at 100 with disposal flag 0, selecting undisposed notices.
            bool ok = new WarningNoticeModel().QueryWarningNotice(out var WarningNoticeData, 100, 0, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, WarningNoticeData, ErrMessage));
        }
        [Route("GetDisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetDisposedWarningNotice100()
        {
            // Flag 1 selects disposed notices, again capped at 100.
            bool ok = new WarningNoticeModel().QueryWarningNotice(out var WarningNoticeData, 100, 1, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, WarningNoticeData, ErrMessage));
        }
        [Route("DisposeWarningNotice")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "NoticeDisposeRole" })]
        [HttpPost]
        public IHttpActionResult DisposeWarningNotice()
        {
            // The notice id is read from the query string by QueryInt. What a missing or
            // non-numeric id becomes depends on QueryInt.
            bool ok = new WarningNoticeModel().DisposeWarningNotice(Request.QueryInt("id"), out string ErrMessage);
            // The outcome is logged whether the dispose succeeded or failed.
            OperationLog.Add("处理报警", "apis/HomeData/DisposeWarningNotice", "DisposeWarningNotice", ok);
            // ERRNONE on success, ERROTHER on failure. The model's message passes through in Msg.
            return Json(new ApiErrorClass { ErrCode = ok ? ParameterErrEnum.ERRNONE : ParameterErrEnum.ERROTHER, Msg = ErrMessage });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "NoticeDisposeRole" })]
        [Route("DisposeAllWarningNotice")]
        [HttpPost]
        public IHttpActionResult DisposeAllWarningNotice()
        {
            bool ok = new WarningNoticeModel().DisposeAllWarningNotice(out string ErrMessage);
            // The bulk dispose is logged under its own action name, separately from single
            // disposals.
            OperationLog.Add("处理全部报警", "apis/HomeData/DisposeAllWarningNotice", "DisposeAllWarningNotice", ok);
            return Json(new ApiErrorClass { ErrCode = ok ? ParameterErrEnum.ERRNONE : ParameterErrEnum.ERROTHER, Msg = ErrMessage });
        }
    }
}
