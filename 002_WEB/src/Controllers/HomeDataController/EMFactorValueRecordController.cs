using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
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
            return null;
        }

        [Route("QueryEMFactorDataValueRecordArray"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryEMFactorDataValueRecordArray()
        {
            return null;
        }

        /// <summary>
        /// Deleting admits HistoryRole and reading does not, the same as for car records.
        /// </summary>
        [Route("RemoveEMFactorValueRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole", "HistoryRole" })]
        public IHttpActionResult RemoveEMFactorValueRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// The export returns HttpResponseMessage so the file content and its headers can be set on
        /// the response.
        /// </summary>
        [Route("ExportEMFactorValueRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public HttpResponseMessage ExportEMFactorValueRecord()
        {
            return null;
        }
    }
}
