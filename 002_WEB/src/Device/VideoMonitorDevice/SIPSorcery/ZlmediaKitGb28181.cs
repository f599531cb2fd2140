/*
 * Ties GB28181 devices to the media server through one shared SIPSorceryGb28181 instance and a
 * shared list of device records. StartSipServer calls Init on that instance, and SetState updates
 * the record whose SipUserName matches. CreateFlvUrl first requires a SIP account binding for the
 * username. It then checks that getMediaList on the media server answers with code 0 for app "rtp"
 * and stream equal to the username. When both checks pass, it returns the FLV address; the reply's
 * data is not looked at, so the URL is returned whether or not the stream is already live.
 */
using log4net;
using SIPSorcery.Net;
using System.Collections.Generic;
using System.Linq;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery
{
    public static class ZlmediaKitGb28181
    {
        /// <summary>
        /// Static, so every caller shares one SIP instance and one device list.
        /// </summary>
        public static SIPSorceryGb28181 GB28181 = new SIPSorceryGb28181();
        public static List<Data.GB28181VideoDeviceDataInfo> GB28181VideoDeviceDataInfo = new List<Data.GB28181VideoDeviceDataInfo>();

        public static void StartSipServer()
        {
            GB28181.Init();
        }
        public static void SetState(string SIPUsername,string state) { 
            // Only the first matching record is updated; an unknown username is silently ignored.
            Data.GB28181VideoDeviceDataInfo GB =GB28181VideoDeviceDataInfo.Where(e => e.SipUserName == SIPUsername).FirstOrDefault();
            if (GB != null)
            {
                GB.State = state;
            }
        }
        /// <summary>
        /// 创建FlvUrl链接
        /// </summary>
        /// <param name="SipUserName">替代国标设备编号</param>
        /// <param name="Url">返回的Url</param>
        /// <param name="ErrMessage">返回的错误信息</param>
        /// <returns></returns>
        public static bool CreateFlvUrl(string SipUserName, out string Url, out string ErrMessage)
        {
            Url = null;
            ErrMessage = "";
            if (!GB28181.GetSIPAccountBinding(SipUserName, out var SipAccount))
            {
                ErrMessage = "设备未注册!";
                return false;
            }
            // 流在流媒体服务器上时直接播放；不在时，播放请求触发 on_stream_not_found，再邀请设备推流
            ZlmediakitParameters P = VideoDeviceInit.PublicParameters;
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    // .Result blocks the calling thread until the server answers. Any failure
                    // lands in the catch below.
                    string Status = httpClient.GetStringAsync($"http://{P.Ip}:{P.Port}/index/api/getMediaList?secret={P.secret}&app=rtp&stream={SipUserName}").Result;
                    GetMediaListRespond R = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMediaListRespond>(Status);
                    // A non-zero code counts as a server-side error, and its value is reported in
                    // ErrMessage.
                    if (R.code != 0)
                    {
                        ErrMessage = $"流媒体服务器错误: {R.code}";
                        return false;
                    }
                }
            }
            catch (System.Exception Ex)
            {
                ErrMessage = "流媒体服务器连接失败!";
                return false;
            }
            // For host H, port 8080 and user U, this gives "H:8080/rtp/U.live.flv" with no scheme.
            Url = P.Ip + ":" + P.Port + "/rtp/" + SipUserName + ".live.flv";
            return true;
        }
    }
}
