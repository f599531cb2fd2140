/*
 * Accepts a QuareLioFaceLoadPicture body on a single POST route, api/QuareLio/Subscription,
 * declared without an ApiAuthorize attribute.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Http;
using TcpClass.Client;
using TouchSocket.Core;
using TouchSocket.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using Common;
using System.Data.SqlClient;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// The prefix begins with api rather than the apis used by the other controllers here, and
    /// clients must use it exactly as written.
    /// </summary>
    [RoutePrefix("api/QuareLio")]
    public class QuareLioPictureLoadController : System.Web.Http.ApiController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("Subscription")]
        public IHttpActionResult Subscription([FromBody] QuareLioFaceLoadPicture RequestObj)
        {
            return null;
        }
    }
}
