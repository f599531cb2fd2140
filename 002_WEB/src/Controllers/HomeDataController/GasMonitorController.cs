/*
 * Returns EMStatistics.EMFactorDataValues from memory, serialised as a JSON string in the Msg of
 * an ERRNONE reply, with no database access and no request parameters.
 */
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using System.Web.Http;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Statistics;
namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class GasMonitorController : ApiController
    {
        [Route("GetGasMonitorValue"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult GetGasMonitorValue()
        {
            // the current values of each device's factors, by device name
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = JsonConvert.SerializeObject(EMStatistics.EMFactorDataValues) });
        }
    }
}
