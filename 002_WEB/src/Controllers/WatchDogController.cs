/*
 * Serves watchdog network settings under api/watchDog: the configured default IP, and a
 * reachability check of each address in the WatchDogIpList setting.
 */
using log4net;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;


namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("api/watchDog")]
    public class WatchDogController:ApiController
    {
        [Route("GetWatchDogDefaultIp"), HttpPost]
        public IHttpActionResult GetWatchDogDefaultIp()
        {
            // The value comes straight from AppSettings; a missing key gives null Data.
            return Json(new ResponsesData { Code = 0, Message = "", Data = ConfigurationManager.AppSettings["WatchDogDefaultIp"] });
        }

        /// <summary>
        /// Pings each address of the setting WatchDogIpList (comma separated), one second each.
        /// </summary>
        [Route("NbWatchDogIpStatus"), HttpPost]
        public IHttpActionResult NbWatchDogIpStatus()
        {
            // A missing setting becomes an empty string and so an empty list. The pings run one
            // after another, so three unreachable addresses take about three seconds.
            var status = (ConfigurationManager.AppSettings["WatchDogIpList"] ?? "")
                .Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(ip => ip.Trim())
                .Select(ip => new { Ip = ip, Online = Reachable(ip) }).ToList();
            return Json(new ResponsesData { Code = 0, Message = "", Data = status });
        }

        /// <summary>
        /// Returns true only for a Success reply within one second.
        /// </summary>
        private static bool Reachable(string ip)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Statuses such as TimedOut compare unequal to Success and so give false.
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                // PingException, for example from a host name that cannot be resolved, counts as
                // offline instead of failing the whole request.
                return false;
            }
        }
    }
}
