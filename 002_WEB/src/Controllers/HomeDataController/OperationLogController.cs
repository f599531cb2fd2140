/*
 * Returns operation log entries between the start_time and end_time query-string values through
 * OperationLogModel, wrapped by QueryReply. These keys are snake_case, unlike the StartTime and
 * EndTime used by the other record queries.
 */
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using System.Web.Http;
namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class OperationLogController : ApiController
    {
        [Route("GetOperationLog"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult GetOperationLog()
        {
            bool ok = new OperationLogModel().OperationLogQuery(out var OperationLogData, Request.QueryValue("start_time"), Request.QueryValue("end_time"), out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, OperationLogData, ErrMessage));
        }
    }
}
