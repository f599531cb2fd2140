/*
 * Exposes the face recognition snapshots that PersonsStatistics holds in memory. Each is returned
 * as a JSON string inside the Msg of an ApiErrorClass reply whose code is ERRNONE. Neither
 * endpoint touches the database or reads request parameters.
 */
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Statistics;
namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class FaceRecordPictrueController : ApiController
    {
        //查询人脸识别记录
        [Route("GetFaceRecord"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult GetFaceRecord()
        {
            // the last recognised face and the last stranger
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = JsonConvert.SerializeObject(new
            {
                FaceRecord = PersonsStatistics.FaceRecordPictrueApiDatas,
                StrangerFaceRecord = PersonsStatistics.StrangerFaceRecordPictrueApiDatas
            }) });
        }
        /// <summary>
        /// Serialises PersonsStatistics.FaceRecordPictrueApiDatas5 directly into Msg; the reply
        /// code is fixed at ERRNONE.
        /// </summary>
        [Route("GetFaceRecord5"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult GetFaceRecord5()
        {
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = JsonConvert.SerializeObject(PersonsStatistics.FaceRecordPictrueApiDatas5) });
        }
    }
}
