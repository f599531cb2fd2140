/*
 * Declares the operation log Web API controller; attribute routes on its actions are prefixed with
 * apis/HomeData, shared with sibling home-data controllers.
 */
using System.Net.Http;
using System.ServiceProcess;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Pages.MySqlDataBase;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class OperationLogController : ApiController
    {
    }
}
