/*
 * Returns the home page head counts in one object. The totals and scheduling counts are read
 * straight from PersonsStatistics; the people and vehicles now online are counted here. Unlike the
 * other home data endpoints, this object is returned directly rather than serialised into an
 * ApiErrorClass Msg.
 */
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using System.Linq;
using System.Web.Http;
namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class OnlinePersonCarController : ApiController
    {
        [Route("QueryOnlinePersonsCarCount"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryOnlinePersonsCarCount()
        {
            return Json(new OnlinePersonCarDataList
            {
                AllPersonsCount = PersonsStatistics.AllPersonsCount,
                SignInPersonsCount = PersonsStatistics.SignInPersonsCount,
                UnSignInPersonsCount = PersonsStatistics.UnSignInPersonsCount,
                OnlinePersonsCount = GetOnlinePersonsCount(),
                OnlineCarCount = GetOnlineCar()
            });
        }
        /// <summary>
        /// Counts every entry in CarStatistics.OnlineCar with no filter, whereas the person count
        /// below keeps only entries with Entrance set.
        /// </summary>
        private int GetOnlineCar()
        {
            return CarStatistics.OnlineCar.Count;
        }
        /// <summary>
        /// Online persons who are inside (last pass an entrance).
        /// </summary>
        private int GetOnlinePersonsCount()
        {
            return PersonsStatistics.OnlinePeople.Values.Count(e => e.Entrance);
        }
    }

    /// <summary>
    /// Reply shape of QueryOnlinePersonsCarCount; its property names become the JSON keys the
    /// client reads.
    /// </summary>
    public class OnlinePersonCarDataList
    {
        /// <summary>
        /// 总人员
        /// </summary>
        public int AllPersonsCount { get; set; }
        /// <summary>
        /// 已排班的
        /// </summary>
        public int SignInPersonsCount { get; set; }
        /// <summary>
        /// 未排班的
        /// </summary>
        public int UnSignInPersonsCount { get; set; }
        /// <summary>
        /// 在线总人数
        /// </summary>
        public int OnlinePersonsCount { get; set; }
        /// <summary>
        /// 在线车辆数
        /// </summary>
        public int OnlineCarCount { get; set; }
    }
}
