/*
 * Declares the home map Web API controller under apis/HomeData; because several controllers share
 * that prefix, each action's route template must stay unique across them.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using TouchSocket.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Log;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;
using 隧道施工人员安全管理系统_WEB_.Tools1;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class HomeMapController : ApiController
    {
    }
}
