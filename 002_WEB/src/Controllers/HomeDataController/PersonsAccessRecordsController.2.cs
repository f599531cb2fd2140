/*
 * Declares the persons access records Web API controller under apis/HomeData; action route
 * templates must not repeat those of other controllers sharing this prefix.
 */
using System.Web;
using System.Web.Http;
using DataBaseUtil;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Log;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;
using 隧道施工人员安全管理系统_WEB_.Tools1;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class PersonsAccessRecordsController : ApiController
    {
    }
}
