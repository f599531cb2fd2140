/*
 * Serves EMD warning notices under apis/HomeData: a query filtered by time and disposal state, the
 * latest 100 undisposed or disposed notices, and a bulk action that marks every notice as
 * disposed. Each action creates a fresh EMDWarningNoticeModel, passes it values from the query
 * string, and receives a success flag, the data and an error message. Read results go through
 * HomeDataExtralClass.QueryReply. The bulk dispose also writes an operation-log entry before
 * replying with an ApiErrorClass.
 */
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using MySql.Data.MySqlClient;
using System.Web;
using Newtonsoft.Json.Linq;
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class EMDWarningNoticeController : ApiController
    {
        [Route("GetEMDWarningNotice")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetWarningNotice()
        {
            // Count, Dispose, StartTime and EndTime all come from the query string, and the model
            // applies them as filters. How missing values are treated depends on QueryInt and
            // QueryValue.
            bool ok = new EMDWarningNoticeModel().QueryWarningNoticeSelectTime(out var EMDWarningNoticeData, Request.QueryInt("Count"), Request.QueryInt("Dispose"),
                Request.QueryValue("StartTime"), Request.QueryValue("EndTime"), out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, EMDWarningNoticeData, ErrMessage));
        }
        [Route("GetEMDUndisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetEMDUndisposedWarningNotice100()
        {
            // The count is fixed at 100 and the disposal flag at 0, which selects undisposed
            // notices.
            bool ok = new EMDWarningNoticeModel().QueryEMDWarningNotice(out var EMDWarningNoticeData, 100, 0, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, EMDWarningNoticeData, ErrMessage));
        }
        [Route("GetEMDDisposedWarningNotice100")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult GetEMDDisposedWarningNotice100()
        {
            // Same as the undisposed query, but flag 1 selects disposed notices.
            bool ok = new EMDWarningNoticeModel().QueryEMDWarningNotice(out var EMDWarningNoticeData, 100, 1, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, EMDWarningNoticeData, ErrMessage));
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "NoticeDisposeRole" })]
        [Route("EMDDisposeAllWarningNotice")]
        [HttpPost]
        public IHttpActionResult EMDDisposeAllWarningNotice()
        {
            bool ok = new EMDWarningNoticeModel().DisposeAllWarningNotice(out string ErrMessage);
            // The log entry records the real outcome, so failed attempts are logged as well.
            OperationLog.Add("处理全部气体报警", "apis/HomeData/EMDDisposeAllWarningNotice", "EMDDisposeAllWarningNotice", ok);
            // Success maps to ERRNONE and any failure to ERROTHER. The model's message is passed
            // through either way.
            return Json(new ApiErrorClass { ErrCode = ok ? ParameterErrEnum.ERRNONE : ParameterErrEnum.ERROTHER, Msg = ErrMessage });
        }
    }
}
