/*
 * Declares the warning notice Web API controller, whose attribute-routed actions take their URLs
 * under the shared apis/HomeData prefix.
 */
using System.Web.Http;
using DataBaseUtil;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Log;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class WarningNoticeController : ApiController
    {
    }
}
