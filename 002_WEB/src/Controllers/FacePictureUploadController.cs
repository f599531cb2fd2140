/*
 * Accepts a face picture, stores it through FacePictureCapture and returns the most recent upload
 * on request. Upload records the saved file's path in the static
 * FacePictureUploadStatistics.FacePictureUploadPicture. Download reads whichever path is held
 * there, so only the last picture uploaded by any client can be fetched.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using System;
using System.IO;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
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
      if (!FacePictureCapture.Save(RequestObj?.Picture, out string uuid, out string ErrMessage))
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = ErrMessage });
      }
      FacePictureUploadStatistics.FacePictureUploadPicture = FacePictureCapture.GetPath(uuid);
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = uuid });
    }

    [HttpPost]
    [Route("Download")]
    public IHttpActionResult Download([FromBody] FacePictureUploadData RequestObj)
    {
      string path = FacePictureUploadStatistics.FacePictureUploadPicture;
      // Fails when nothing has been uploaded yet or the stored file no longer exists. Otherwise
      // the file bytes are returned Base64-encoded.
      if (path == null || !File.Exists(path))
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "没有上传的图片" });
      }
      return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 0, Message = "", Data = Convert.ToBase64String(File.ReadAllBytes(path)) });
    }
  }
}
