/*
 * Declares an empty Web API controller with no actions.
 */
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    public class TaskSheetController : ApiController

    {
      
    }
}
