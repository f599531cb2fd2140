/*
 * Receives face recognition events pushed by a RuiYing terminal and answers with a door control
 * reply. The door opens only when the first event's device code names a known face device and
 * FaceDeviceRecognition accepts the card and image. Neither endpoint carries ApiAuthorize.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Linq;
using System.Net.Http;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("api/RuiYing")]
    public class RuiYingPictureLoadController : ApiController
    {
        [Route("Subscription"), HttpPost]
        public IHttpActionResult Subscription([FromBody] RuiYingFaceLoadPicture RequestObj)
        {
            // The event's Code is the terminal's serial number; a recognised person's PersonID is
            // the card number.
            RuiYingFaceLoadPictureEvents Event = RequestObj?.Events?.FirstOrDefault();
            // A missing event passes a null Code to CheckDevice, and PicID is read null-safely on
            // this path.
            if (!FaceDeviceRecognition.CheckDevice(Event?.Code, out FaceDeviceDataInfo Face))
            {
                return Json(FaceDeviceControls.RuiYingControlsDoorNoOpen(RequestObj?.PicID));
            }
            // With no recognition result the card id is 0, and that 0 is still passed to
            // Recognition.
            int CardId = Event.RecognizeResults?.FirstOrDefault()?.PersonInfo?.PersonID ?? 0;
            if (!FaceDeviceRecognition.Recognition(Face, CardId, Event.Image))
            {
                return Json(FaceDeviceControls.RuiYingControlsDoorNoOpen(RequestObj.PicID));
            }
            FaceDeviceControls.RuiYingControlsDoorOpen(RequestObj.PicID, CardId, Face, out RuiYingFaceControls Controls);
            return Json(Controls);
        }
        [Route("HeartBeat"), HttpGet]
        public IHttpActionResult HeartBeat()
        {
            return Json(new ResponsesData { RequestId = 0, Code = 0 });
        }
    }
}
