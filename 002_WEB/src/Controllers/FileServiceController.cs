using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Results;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// 文件服务（录音录像上传下载查看）
    /// </summary>
    public class FileServiceController : ApiController
    {

        /// <summary>
        /// 获取一个分组下的所有文件列表
        /// </summary>
        /// <returns></returns>
        [Route("FileService/GetFileList"), HttpGet, ApiAuthorize]
        public IHttpActionResult GetFileList([FromUri] FileServiceLeSuo FileService)
        {
            return Content<object>(HttpStatusCode.OK, null);
        }
    }

}
