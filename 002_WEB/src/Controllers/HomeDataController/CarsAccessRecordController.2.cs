/*
 * Declares the POST endpoints under apis/HomeData for vehicle access records: a query, a
 * five-record query, an export and a removal. Each action carries an ApiAuthorize attribute with
 * its own role list.
 */
using log4net;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyExcel;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Web;
using System.Net.Http;
using static 隧道施工人员安全管理系统_WEB_.MyExcel.ExportCsv;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class CarsAccessRecordController : ApiController
    {
        [Route("QueryCarsAccessRecord"), ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" }), HttpPost]
        public IHttpActionResult QueryCarsAccessRecord()
        {
            return null;
        }
        [Route("QueryCarsThe5Record"), ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" }), HttpPost]
        public IHttpActionResult QueryCarsThe5Record()
        {
            return null;
        }
        /// <summary>
        /// Export is typed HttpResponseMessage, while the other actions in this controller return
        /// IHttpActionResult.
        /// </summary>
        [Route("ExportCarsAccessRecord"), ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole" }), HttpPost]
        public HttpResponseMessage ExportCarsAccessRecord()
        {
            return null;
        }
        /// <summary>
        /// Removal also lists HistoryRole next to the two read roles, and binds its body to
        /// GeneralIdDeleteClass.
        /// </summary>
        [Route("RemoveCarAccessRecord"), ApiAuthorize(Roles = new string[] { "AdminRole", "ReadRole", "HistoryRole" }), HttpPost]
        public IHttpActionResult RemoveCarAccessRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }
    }
}
