using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Prefix is api, not apis as on every other controller here, and Subscription carries no
    /// ApiAuthorize role list.
    /// </summary>
    [RoutePrefix("api/QuareLio")]
    public class QuareLioPictureLoadController : ApiController
    {
        /// <summary>
        /// 云脉AI识别推送
        /// </summary>
        /// <param name="RequestObj"></param>
        /// <returns></returns>
        [Route("Subscription")]
        [HttpPost]
        public IHttpActionResult Subscription([FromBody] QuareLioFaceLoadPicture RequestObj)
        {
            // The terminal must be a registered face device; a recognised person (wg_card_id the
            // card number) goes in or out by the device's direction, anyone else is a stranger.
            if (!FaceDeviceRecognition.CheckDevice(RequestObj?.device_sn, out FaceDeviceDataInfo Face))
            {
                return Json(FaceDeviceControls.QuareLioControlsDoorNoOpen(RequestObj?.sequence_no ?? 0, RequestObj?.cap_time));
            }
            int.TryParse(RequestObj.match?.wg_card_id, out int CardId);
            if (!FaceDeviceRecognition.Recognition(Face, CardId, RequestObj.closeup_pic?.data ?? RequestObj.overall_pic?.data))
            {
                return Json(FaceDeviceControls.QuareLioControlsDoorNoOpen(RequestObj.sequence_no, RequestObj.cap_time));
            }
            FaceDeviceControls.QuareLioControlsDoorOpen(RequestObj.sequence_no, RequestObj.cap_time, CardId, Face, out QuareLioFaceControls Controls);
            return Json(Controls);
        }
    }
}
