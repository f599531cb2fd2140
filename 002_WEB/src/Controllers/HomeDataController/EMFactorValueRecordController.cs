/*
 * Serves the environment monitoring record endpoints under apis/HomeData: two queries, a delete
 * and an Excel export, all through EMFactorValueRecordModel. One query filters by device and
 * factor names, with a row count and a time range. QueryEMFactorDataValueRecordArray instead picks
 * an EMFactorValueQuery overload that takes integer device and factor ids and no count. The export
 * repeats the name-based query with the same query-string keys, so its file matches what
 * QueryEMFactorDataValueRecord returns for the same URL.
 */
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Export;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class EMFactorValueRecordController : ApiController
    {
        [Route("QueryEMFactorDataValueRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryEMFactorDataValueRecord()
        {
            bool ok = new EMFactorValueRecordModel().EMFactorValueQuery(out var EMFactorDataValueRecord, out string ErrMessage, Request.QueryValue("DeviceName"),
                Request.QueryValue("Factor"), Request.QueryInt("count"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            return Json(HomeDataExtralClass.QueryReply(ok, EMFactorDataValueRecord, ErrMessage));
        }

        [Route("QueryEMFactorDataValueRecordArray"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryEMFactorDataValueRecordArray()
        {
            // DevId and FacId are read with QueryInt, and this argument order (ids, then
            // StartTime, EndTime) selects a different overload from the one above.
            bool ok = new EMFactorValueRecordModel().EMFactorValueQuery(out var EMFactorDataValueRecord, out string ErrMessage, Request.QueryInt("DevId"),
                Request.QueryInt("FacId"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            return Json(HomeDataExtralClass.QueryReply(ok, EMFactorDataValueRecord, ErrMessage));
        }

        [Route("RemoveEMFactorValueRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "HistoryRole" })]
        public IHttpActionResult RemoveEMFactorValueRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool ok = new EMFactorValueRecordModel().RemoveEMFactorValueRecord(RequestObj, out string ErrMessage);
            // Logged with its outcome before replying, whether the delete succeeded or not.
            OperationLog.Add("删除环境监测记录", "apis/HomeData/RemoveEMFactorValueRecord", "RemoveEMFactorValueRecord", ok);
            return Json(new ApiErrorClass { ErrCode = ok ? ParameterErrEnum.ERRNONE : ParameterErrEnum.ERROTHER, Msg = ErrMessage });
        }

        [Route("ExportEMFactorValueRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public HttpResponseMessage ExportEMFactorValueRecord()
        {
            new EMFactorValueRecordModel().EMFactorValueQuery(out var EMFactorDataValueRecord, out string ErrMessage, Request.QueryValue("DeviceName"),
                Request.QueryValue("Factor"), Request.QueryInt("count"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            // As in the other exports, only a non-empty ErrMessage stops the export; the query's
            // bool result is discarded.
            if (!string.IsNullOrEmpty(ErrMessage))
            {
                return HomeDataExtralClass.ErrorResponse(ErrMessage);
            }
            string path = new ExcelExport().EMFactorValueRecordExport(EMFactorDataValueRecord);
            // An empty path from ExcelExport is treated as a failed export and reported with a
            // fixed message.
            if (string.IsNullOrEmpty(path))
            {
                return HomeDataExtralClass.ErrorResponse("导出失败");
            }
            return HomeDataExtralClass.FileResponse(path, "环境监测记录数据.xlsx");
        }
    }
}
