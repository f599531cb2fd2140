using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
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
            return null;
        }
        [Route("QueryCarsThe5Record"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryCarsThe5Record()
        {
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = Newtonsoft.Json.JsonConvert.SerializeObject(Statistics.CarStatistics.CarRecordData5.ToArray()) });
        }

        /// <summary>
        /// This returns HttpResponseMessage rather than IHttpActionResult, so the response content
        /// and headers can be set directly.
        /// </summary>
        [Route("ExportCarsAccessRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public HttpResponseMessage ExportCarsAccessRecord()
        {
            return null;
        }

        /// <summary>
        /// Removal also admits HistoryRole, which the query and export routes here do not accept.
        /// </summary>
        [Route("RemoveCarAccessRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole", "HistoryRole" })]
        public IHttpActionResult RemoveCarAccessRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
    }
}
