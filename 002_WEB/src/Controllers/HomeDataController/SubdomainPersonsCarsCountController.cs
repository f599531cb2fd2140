/*
 * Reports person and car counts for each subdomain, together with each subdomain's capacity
 * limits, as a set of parallel arrays. One endpoint takes the arrays straight from
 * AreaSubdomainStatistics.GetSubdomainPersonsCarCount. The other builds them from the cached
 * SubdomainDataInfo entries, ordered by Id, and takes person counts from PersonsStatistics
 * instead. Both replies use SubdomainPersonsCarsCountData.
 */
using System.Net.Http;
using System.Web.Http;
using Dapper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using System.Linq;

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
            // All five arrays are filled by the statistics call through out parameters. No
            // database access happens in this action.
            AreaSubdomainStatistics.GetSubdomainPersonsCarCount(out string[] SubdomainList, out int[] PersonsCount, out int[] CarsCount, out int[] PersonsMax, out int[] CarMax);
            return Json(new SubdomainPersonsCarsCountData { SubdomainList = SubdomainList, PersonsCountList = PersonsCount, CarsCountList = CarsCount, MaxPersons = PersonsMax, MaxCars = CarMax });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        [Route("QueryAreaPersonsCarsCount")]
        public IHttpActionResult QueryAreaPersonsCarsCount()
        {
            // online persons per subdomain of each area (the subdomains' SuperiorArea)
            var Subdomains = AreaSubdomainStatistics.SubdomainDataInfo.Values.OrderBy(e => e.Id).ToList();
            // Every array is projected from the same Id-ordered list, so index i in each array
            // describes the same subdomain. For example, SubdomainList[2] pairs with
            // PersonsCountList[2] and MaxCars[2].
            return Json(new SubdomainPersonsCarsCountData
            {
                SubdomainList = Subdomains.Select(e => e.subdomain).ToArray(),
                PersonsCountList = Subdomains.Select(e => PersonsStatistics.GetAreaSubdomainPersonsCount(e.SuperiorArea, e.subdomain)).ToArray(),
                CarsCountList = Subdomains.Select(e => e.CarCount).ToArray(),
                MaxPersons = Subdomains.Select(e => e.MaxPersons).ToArray(),
                MaxCars = Subdomains.Select(e => e.MaxCars).ToArray()
            });
        }
    }
    /// <summary>
    /// Reply with five arrays meant to be read side by side, one entry per subdomain.
    /// </summary>
    public class SubdomainPersonsCarsCountData
    {
        public string[] SubdomainList { get; set; }
        public int[] PersonsCountList { get; set; }
        public int[] CarsCountList { get; set; }
        public int[] MaxPersons { get; set; }
        public int[] MaxCars { get; set; }
    }
}
