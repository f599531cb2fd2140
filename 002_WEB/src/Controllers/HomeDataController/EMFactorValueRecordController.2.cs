/*
 * Declares the POST endpoints under apis/HomeData for EM factor value records: a single query, an
 * array query, a removal and an export. Each action carries an ApiAuthorize role list.
 */
using log4net;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyExcel;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Net.Http;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class EMFactorValueRecordController : ApiController
    {
        [ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" })]
        [Route("QueryEMFactorDataValueRecord"), HttpPost]
        public IHttpActionResult QueryEMFactorDataValueRecord()
        {
            return null;
        }
        [ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" })]
        [Route("QueryEMFactorDataValueRecordArray"), HttpPost]
        public IHttpActionResult QueryEMFactorDataValueRecordArray()
        {
            return null;
        }
        /// <summary>
        /// Removal lists HistoryRole beside AdminRole and ReadRole and binds its body to
        /// GeneralIdDeleteClass, unlike the query and export actions, which take no body parameter.
        /// </summary>
        [Route("RemoveEMFactorValueRecord"), ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole", "HistoryRole" }), HttpPost]
        public IHttpActionResult RemoveEMFactorValueRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Export is typed HttpResponseMessage rather than IHttpActionResult.
        /// </summary>
        [ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" })]
        [Route("ExportEMFactorValueRecord"), HttpPost]
        public HttpResponseMessage ExportEMFactorValueRecord()
        {
            return null;
        }
    }
}
