using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
  /// <summary>
  /// Neither action carries ApiAuthorize, so this controller's attributes check no role list.
  /// Download is POST and takes the same body type as Upload.
  /// </summary>
  [RoutePrefix("apis/FacePicture")]
  public class FacePictureUploadController : ApiController
  {
    /// <summary>
    /// Upload face image
    /// </summary>
    [HttpPost]
    [Route("Upload")]
    public IHttpActionResult Upload([FromBody] FacePictureUploadData RequestObj)
    {
      return null;
    }

    [HttpPost]
    [Route("Download")]
    public IHttpActionResult Download([FromBody] FacePictureUploadData RequestObj)
    {
      return null;
    }
  }
}
