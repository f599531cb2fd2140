/*
 * Backs the home page map view: it serves the map image, the people and vehicles counted as in the
 * tunnel, the device lists, and the manual entry and exit actions for people and vehicles. Reads
 * come from the in-memory PersonsStatistics and CarStatistics or from the device models, and each
 * is wrapped by HomeDataExtralClass.QueryReply or an ApiErrorClass. The manual person actions
 * first check that the card exists and is under its daily limit, then record the move through
 * PersonsStatistics. Only after that do they bump the matching per-card daily counter, so a
 * rejected request never counts toward the limit.
 */
using Dapper;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using 隧道施工人员安全管理系统_WEB_.Models;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class HomeMapController : ApiController
    {
        /// <summary>
        /// 获取 base64
        /// </summary>
        /// <returns></returns>
        [Route("GetMapBase64"), HttpGet]
        public HttpResponseMessage GetMapBase64()
        {
            // The stored map configuration's first picture; a data URL prefix names its type.
            if (!new MapAreaModel().MapAreaQuery(out string Data, out _))
            {
                // Returns 404 when the map configuration cannot be read; the model's error message
                // is discarded.
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            // Only the first map_img entry is used; a missing list or entry gives null, which
            // leads to the 404 below.
            string base64 = JsonConvert.DeserializeObject<MapAreaConfigData>(Data).map_img?.FirstOrDefault()?.base64_str;
            if (string.IsNullOrEmpty(base64))
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            string type = "image/png";
            // Example: for "data:image/jpeg;base64,..." the comma is at index 22, so Substring(5,
            // 17) gives "image/jpeg;base64" and the replace leaves "image/jpeg". The body is then
            // everything after the comma. A bare base64 string with no prefix is sent as
            // image/png.
            if (base64.StartsWith("data:") && base64.Contains(","))
            {
                type = base64.Substring(5, base64.IndexOf(',') - 5).Replace(";base64", "");
                base64 = base64.Substring(base64.IndexOf(',') + 1);
            }
            // Convert.FromBase64String throws FormatException if what remains is not valid base64.
            HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ByteArrayContent(Convert.FromBase64String(base64))
            };
            result.Content.Headers.ContentType = new MediaTypeHeaderValue(type);
            return result;
        }
        //首页查询在线数量
        [Route("QueryOnlinePersons"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryOnlinePersons()
        {
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = JsonConvert.SerializeObject(PersonsStatistics.QueryPersonsList()) });
        }
        [Route("ManualExport"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult ManualExport()
        {
            int CardId = Request.QueryInt("CardId");
            if (!PersonsStatistics.CheckPersonExists(CardId, out _))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "人员不存在" });
            }
            if (PersonsStatistics.CheckPersonExportCount(CardId))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "超过单日最高出次数" });
            }
            // If Distance is missing or cannot be parsed, it stays 0, because the TryParse result
            // is ignored.
            float.TryParse(Request.QueryValue("Distance"), out float Distance);
            PersonsStatistics.PersonExport(CardId, Distance, Request.QueryValue("Area"), Request.QueryValue("DeviceName"), string.Empty, true, false, "手动");
            // A card's first counted exit adds an entry with Count 1 and the current time. Later
            // exits only increment Count in place, so Time keeps the moment of the first counted
            // exit.
            PersonsStatistics.PersonExportCountData.AddOrUpdate(CardId, new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 1 }, (key, oldValue) => { oldValue.Count++; return oldValue; });
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = "" });
        }
        [Route("CarManualExport"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult CarManualExport()
        {
            string PlateNumber = Request.QueryValue("PlateNumber");
            // Only vehicles in CarStatistics' online set can be moved out; vehicles have no
            // existence check and no daily counter on this path.
            if (!CarStatistics.CheckCarOnline(PlateNumber))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "车辆不在洞内" });
            }
            CarStatistics.CarManualExport(PlateNumber);
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = "" });
        }
        [Route("ManualEntrancePerson"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        public IHttpActionResult ManualEntrancePerson()
        {
            int CardId = Request.QueryInt("CardId");
            if (!PersonsStatistics.CheckPersonExists(CardId, out _))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "人员不存在" });
            }
            // The three checks run in order: existence, daily entry count, then minimum time since
            // the last entry. The first check that fails decides the message returned.
            if (PersonsStatistics.CheckPersonEnterCount(CardId))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "超过单日最高入次数" });
            }
            if (!PersonsStatistics.CheckMinEntranceTime(CardId))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "未到最短再入时间" });
            }
            float.TryParse(Request.QueryValue("Distance"), out float Distance);
            PersonsStatistics.PersonEntranceManual(CardId, Request.QueryValue("Area"), Request.QueryValue("DeviceName"), Distance);
            // Counted the same way as exits, but kept in the separate PersonEnterCountData.
            PersonsStatistics.PersonEnterCountData.AddOrUpdate(CardId, new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 1 }, (key, oldValue) => { oldValue.Count++; return oldValue; });
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = "" });
        }
        /// <summary>
        /// Clients must call the route as spelled, ManualEntrancCar, not by the method name.
        /// </summary>
        [Route("ManualEntrancCar"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "PersonsRole" })]
        //手动车辆进洞
        public IHttpActionResult ManualEntranceCar()
        {
            string PlateNumber = Request.QueryValue("PlateNumber");
            // Entry only needs the plate to be on the list that CheckCarExists searches.
            // CarEntranceExport is then called with direction "IN", and no daily limit applies to
            // vehicles.
            if (!CarStatistics.CheckCarExists(PlateNumber, out _))
            {
                return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = "车辆不在白名单" });
            }
            float.TryParse(Request.QueryValue("Distance"), out float Distance);
            CarStatistics.CarEntranceExport(PlateNumber, Request.QueryValue("Area"), Distance, Request.QueryValue("DeviceName"), "IN", string.Empty);
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = "" });
        }

        /// <summary>
        /// The Query*Base endpoints and QueryVirtualStepDevice each return one device model's full
        /// list, with no filter.
        /// </summary>
        [Route("QueryPointBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryPointBase()
        {
            bool ok = new PointDeviceModel().PointDeviceQuery(out List<PointingDeviceDataInfo> list, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, list, ErrMessage));
        }
        [Route("QueryVirtualStepDevice"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryVirtualStepDevice()
        {
            bool ok = new VirtualStepDeviceModel().VirtualStepDeviceQuery(out List<VirtualStepDeviceDataInfo> list, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, list, ErrMessage));
        }

        [Route("QueryGasBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryGasBase()
        {
            bool ok = new EMDeviceModel().EMDeviceQuery(out List<EMDeviceDataInfo> list, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, list, ErrMessage));
        }
        [Route("QueryFaceBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryFaceBase()
        {
            bool ok = new FaceDeviceModel().FaceDeviceQuery(out List<FaceDeviceDataInfo> list, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, list, ErrMessage));
        }
        [Route("QueryStepBase"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryStepBase()
        {
            bool ok = new StepDeviceModel().StepDeviceQuery(out List<StepDeviceDataInfo> list, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, list, ErrMessage));
        }
        [Route("QueryOnlineCars"), HttpPost, ApiAuthorize(roles = new string[] { "AdminRole", "ReadRole" })]
        public IHttpActionResult QueryOnlineCars()
        {
            // Values.ToList builds a list of the online vehicles before serialising, so the reply
            // is a plain array without the dictionary's keys.
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = JsonConvert.SerializeObject(CarStatistics.OnlineCar.Values.ToList()) });
        }
    }
}
