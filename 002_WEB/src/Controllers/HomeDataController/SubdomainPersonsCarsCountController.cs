using System.Net.Http;
using System.Web.Http;
using Dapper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class SubdomainPersonsCarsCountController : ApiController
    {
        [Route("QuerySubdomainPersonsCarsCount")]
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult QuerySubdomainPersonsCarsCount()
        {
            return null;
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        [Route("QueryAreaPersonsCarsCount")]
        public IHttpActionResult QueryAreaPersonsCarsCount()
        {
            return null;
        }
    }
    public class SubdomainPersonsCarsCountData
    {
        public string[] SubdomainList { get; set; }
        public int[] PersonsCountList { get; set; }
        public int[] CarsCountList { get; set; }
        public int[] MaxPersons { get; set; }
        public int[] MaxCars { get; set; }
    }
}
