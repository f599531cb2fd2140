/*
 * Declares endpoints under api/RuiYing for face terminals: a POST Subscription taking a picture
 * upload and a GET HeartBeat.
 */
using log4net;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Database;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System.Collections.Concurrent;
using System.Web.Http;
using static BLL.BLL;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("api/RuiYing")]
    public class RuiYingPictureLoadController : ApiController
    {
        /// <summary>
        /// Neither action here carries ApiAuthorize.
        /// </summary>
        [Route("Subscription"), HttpPost]
        public IHttpActionResult Subscription([FromBody] RuiYingFaceLoadPicture RequestObj)
        {
            return null;
        }
        [Route("HeartBeat"), HttpGet]
        public IHttpActionResult HeartBeat()
        {
            // Answers every heartbeat with back code 0.
            return Ok(MyJObject.CreateMyJObject().SetBackCode(0));
        }
    }
}
