/*
 * Lists the files in one group folder under the FileServicePath app setting for callers that pass
 * ApiAuthorize. Problems are reported in the response body's Code, not in the HTTP status.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Results;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// 文件服务（录音录像上传下载查看）
    /// </summary>
    public class FileServiceController : ApiController
    {

        /// <summary>
        /// 获取一个分组下的所有文件列表
        /// 分组为设置 FileServicePath 所指文件夹下的一个文件夹
        /// </summary>
        /// <returns></returns>
        [Route("FileService/GetFileList"), HttpGet, ApiAuthorize]
        public IHttpActionResult GetFileList([FromUri] FileServiceLeSuo FileService)
        {
            // Path.GetFileName keeps only the last path segment, so "a/../b" becomes "b" and the
            // lookup stays directly under the base folder.
            string group = Path.GetFileName(FileService?.Group ?? "");
            string folder = Path.Combine(ConfigurationManager.AppSettings["FileServicePath"] ?? "", group);
            // Empty, "." and ".." all trim to "", so they are refused like a missing folder. That
            // reply is still HTTP 200, with Code 1.
            if (group.Trim('.') == "" || !Directory.Exists(folder))
            {
                return Content<object>(HttpStatusCode.OK, new ResponsesData { RequestId = FileService?.RequestId ?? 0, Code = 1, Message = "分组不存在" });
            }
            // Lists top-level files only, sorted by name. Each entry carries the name, the size in
            // bytes and the local last-write time as "yyyy-MM-dd HH:mm:ss".
            var files = new DirectoryInfo(folder).GetFiles().OrderBy(f => f.Name)
                .Select(f => new { f.Name, Size = f.Length, Time = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") }).ToList();
            return Content<object>(HttpStatusCode.OK, new ResponsesData { RequestId = FileService.RequestId, Code = 0, Message = "", Data = files });
        }
    }

}
