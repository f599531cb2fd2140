/*
 * Moves face images in both directions through two POST routes, apis/FacePicture/Upload and
 * apis/FacePicture/Download, and both bind their request body to the same FacePictureUploadData
 * type. Neither action carries an ApiAuthorize attribute, so no role list is declared for these
 * routes.
 */
using Common;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using System.Web.Http;
using TcpClass.Client;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/FacePicture")]
    public class FacePictureUploadController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 人脸图像上传API
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Upload")]
        public IHttpActionResult Upload([FromBody] FacePictureUploadData RequestObj)
        {
            return null;
        }


        /// <summary>
        /// 人脸图像下载API
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [HttpPost, Route("Download")]
        public IHttpActionResult Download([FromBody] FacePictureUploadData RequestObj)
        {
            return null;
        }

    }
}
