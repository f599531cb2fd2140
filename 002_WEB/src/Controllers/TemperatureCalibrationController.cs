/*
 * Declares an empty Web API controller that exposes no actions.
 */
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using System.Web;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    public class TemperatureCalibrationController : ApiController
    {
    }
}
