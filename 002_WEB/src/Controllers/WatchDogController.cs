using log4net;
using System.Net.Http;
using System.Web.Http;


namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// This is under api/, with no ApiAuthorize on any action.
    /// </summary>
    [RoutePrefix("api/watchDog")]
    public class WatchDogController:ApiController
    {
        /// <summary>
        /// Both watchdog calls are POSTs that take no body.
        /// </summary>
        [Route("GetWatchDogDefaultIp"), HttpPost]
        public IHttpActionResult GetWatchDogDefaultIp()
        {
            return null;
        }
        [Route("NbWatchDogIpStatus"), HttpPost]
        public IHttpActionResult NbWatchDogIpStatus()
        {
            return null;
        }
    }
}
