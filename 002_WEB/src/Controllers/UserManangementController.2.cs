/*
 * Administers users through four POST routes under apis/UserManagement, all listing only
 * AdminRole. Add and Change bind a UserApi from the JSON body, while Query and Delete bind
 * nothing, so this Delete, unlike those of the other controllers, receives no id object.
 */
using Common;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/UserManagement")]
    public class UserManangementController : ApiController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("Query")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Query()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Delete()
        {
            return null;
        }

        /// <summary>
        /// Add and Change share the UserApi shape, so one client object serves both creating and
        /// editing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("Change")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Change([FromBody] UserApi RequestObj)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost, Route("Add")]
        [ApiAuthorize(roles = new string[] { "AdminRole" })]
        public IHttpActionResult Add([FromBody] UserApi RequestObj)
        {
            return null;
        }


    }
}
