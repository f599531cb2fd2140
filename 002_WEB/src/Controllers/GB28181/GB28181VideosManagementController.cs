/*
 * Declares the Web API controller for GB28181 video device management, whose attribute-routed
 * actions resolve under the apis/GB28181VideoDeviceManagement prefix.
 */
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Pages.MySqlDataBase;
using 隧道施工人员安全管理系统_WEB_.Data;
using DataBaseUtil;
using log4net;
using TouchSocket.Rpc;
using TouchSocket.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.GB28181
{
    [RoutePrefix("apis/GB28181VideoDeviceManagement")]
    public class GB28181VideosManagementController : ApiController
    {
    }
}
