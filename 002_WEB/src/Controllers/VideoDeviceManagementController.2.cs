/*
 * Maps four POST actions for video devices under apis/VideoDeviceManagement. Add binds
 * VideoDeviceData and Delete binds GeneralIdDeleteClass. Both are limited to AdminRole and
 * DeviceRole. Query and GetVideoUrl take no parameters and also admit ReadRole. The controller
 * holds no fields, so calls are independent.
 */
using Dapper;
using System.Web;
using log4net;
using System.Net.Http;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Web.Http.Results;
using System.Web.Http.Controllers;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Web.Http.Description;
using Newtonsoft.Json.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using System.Web.Http;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.HostListener;
using 隧道施工人员安全管理系统_WEB_.DbOpreate;
using SIPSorcery.Net;
namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Route values below are joined to this prefix, giving for example
    /// apis/VideoDeviceManagement/GetVideoUrl.
    /// </summary>
    [System.Web.Http.RoutePrefix("apis/VideoDeviceManagement")]
    public class VideoDeviceManagementController : ApiController
    {
        /// <summary>
        /// 添加视频设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.Route("Add")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Add([FromBody] VideoDeviceData RequestObj)
        {
            // RequestObj is deserialized from the JSON body as VideoDeviceData.
            return null;
        }

        /// <summary>
        /// 删除视频设备
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Delete")]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole" })]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // Binds the shared GeneralIdDeleteClass id body, and only the two write roles are
            // listed.
            return null;
        }

        /// <summary>
        /// 查询视频设备
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.Route("Query")]
        [System.Web.Http.HttpPost()]
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        public IHttpActionResult Query()
        {
            // Declares no parameters and admits ReadRole along with the write roles.
            return null;
        }

        /// <summary>
        /// 获取视频地址
        /// </summary>
        /// <returns></returns>
        [ApiAuthorize(roles = new string[] { "AdminRole", "DeviceRole", "ReadRole" })]
        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetVideoUrl")]
        public IHttpActionResult GetVideoUrl()
        {
            // Reached by POST although it only reads. It binds no body and has the same three-role
            // list as Query.
            return null;
        }
    }
}
