/*
 * Declares the online persons-and-cars Web API controller under apis/HomeData, plus a data model
 * holding five integer counts for persons and cars.
 */
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataBaseUtil;
using WebApp.Util;
using 隧道施工人员安全管理系统_WEB_.Data;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;
using Pages.MySqlDataBase;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Log;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class OnlinePersonCarController : ApiController
    {
    }

    /// <summary>
    /// 在线人数和车辆数数据模型
    /// </summary>
    public class OnlinePersonCarDataList
    {
        /// <summary>
        /// All counters are plain ints, so any left unassigned read as 0 rather than null.
        /// </summary>
        public int AllPersonsCount { get; set; }
        public int SignInPersonsCount { get; set; }
        public int UnSignInPersonsCount { get; set; }
        public int OnlinePersonsCount { get; set; }
        public int OnlineCarCount { get; set; }
        }
}
