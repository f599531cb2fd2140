/*
 * Serves the vehicle entry and exit record endpoints under apis/HomeData: a filtered query, a
 * recent-records snapshot, an Excel export and a delete. The query and the export read the same
 * four query-string filters (count, PlateNumber, StartTime, EndTime) and pass them to
 * AccessRecordModel, so both return the same rows for the same URL.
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
    //车辆出入记录
    public class CarsAccessRecordController : ApiController
    {
        [Route("QueryCarsAccessRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryCarsAccessRecord()
        {
            bool ok = new AccessRecordModel().QueryCarsAccessRecord(out var CarsRecordData, out string ErrMessage, Request.QueryInt("count"),
                Request.QueryValue("PlateNumber"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            return Json(HomeDataExtralClass.QueryReply(ok, CarsRecordData, ErrMessage));
        }
        /// <summary>
        /// Reads CarStatistics.CarRecordData5 from memory rather than the database; ToArray takes a
        /// snapshot before serialising, and the result is a JSON string placed inside the reply's
        /// Msg.
        /// </summary>
        [Route("QueryCarsThe5Record"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryCarsThe5Record()
        {
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = Newtonsoft.Json.JsonConvert.SerializeObject(Statistics.CarStatistics.CarRecordData5.ToArray()) });
        }

        [Route("ExportCarsAccessRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public HttpResponseMessage ExportCarsAccessRecord()
        {
            new AccessRecordModel().QueryCarsAccessRecord(out var CarsRecordData, out string ErrMessage, Request.QueryInt("count"),
                Request.QueryValue("PlateNumber"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            // The query's bool result is not kept here; whether the export goes ahead depends only
            // on whether the model put anything in ErrMessage.
            if (!string.IsNullOrEmpty(ErrMessage))
            {
                return HomeDataExtralClass.ErrorResponse(ErrMessage);
            }
            string path = new ExcelExport().CarsRecordExport(CarsRecordData);
            if (string.IsNullOrEmpty(path))
            {
                return HomeDataExtralClass.ErrorResponse("导出失败");
            }
            return HomeDataExtralClass.FileResponse(path, "车辆出入记录数据.xlsx");
        }

        [Route("RemoveCarAccessRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "HistoryRole" })]
        public IHttpActionResult RemoveCarAccessRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool ok = new AccessRecordModel().RemoveCarAccessRecord(RequestObj, out string ErrMessage);
            // The delete is written to the operation log with its outcome, whether it succeeded or
            // not, before the reply is built.
            OperationLog.Add("删除车辆出入记录", "apis/HomeData/RemoveCarAccessRecord", "RemoveCarAccessRecord", ok);
            return Json(new ApiErrorClass { ErrCode = ok ? ParameterErrEnum.ERRNONE : ParameterErrEnum.ERROTHER, Msg = ErrMessage });
        }
    }
}
