using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// This controller shares the api/RuiYing prefix with RuiYingPictureLoadController.
    /// </summary>
    [RoutePrefix("api/RuiYing")]
    public class RuiYingSendController : ApiController
    {
        /// <summary>
        /// Terminals call this without a token when they register.
        /// </summary>
        [Route("GetDeviceDefaultData"), HttpPost]
        public IHttpActionResult GetDeviceDefaultData([FromBody] RuiYingRegister RequestObj)
        {
            return null;
        }
        // 下发卡片信息
        [Route("CardSendData"), HttpPost]
        public IHttpActionResult CardSendData([FromBody] RuiYingCompilationSendData RequestObj)
        {
            return null;
        }
        /// <summary>
        /// Online is a GET with no body and no role check.
        /// </summary>
        [Route("Online"), HttpGet]
        public IHttpActionResult Online()
        {
            return null;
        }
    }
}
