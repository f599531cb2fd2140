/*
 * Keeps the static list of RTSP devices currently being proxied and hands out their FLV addresses.
 * CreateFlvUrl answers at once for a device already in the list. Otherwise it loads all devices
 * from VideoDeviceModel, finds the requested Id and checks that the media server's getMediaList
 * answers. It then adds the device to the list and starts RtspVideo.PullFlow. RtspVideo.Close
 * removes entries from the same list. Init and Close have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    /// <summary>
    /// 当前监控通道
    /// </summary>
    public partial class VideoDeviceInit
    {
        /// <summary>
        /// CreateFlvUrl adds entries and RtspVideo.Close removes them; an Id in this list takes the
        /// fast path.
        /// </summary>
        public static List<隧道施工人员安全管理系统_WEB_.Data.VideoDeviceDataInfo> VideoDeviceDataInfo = new List<Data.VideoDeviceDataInfo>();

        /// <summary>
        /// 是否已经启动
        /// </summary>
        private static bool ZlmediakitStartFlag = false;
        /// <summary>
        /// 启动运行
        /// </summary>
        public static void Init()
        {
           
        }

        /// <summary>
        /// 创建FlvUrl链接：设备不在当前通道中时，先问流媒体服务器是否可达，再让它拉取该设备的RTSP流
        /// </summary>
        public bool CreateFlvUrl(int Id, out string Url, out string ErrMessage)
        {
            ErrMessage = "";
            Url = null;
            Data.VideoDeviceDataInfo Device = VideoDeviceDataInfo.Where(e => e.Id == Id).FirstOrDefault();
            if (Device != null)
            {
                // For a known device, this only computes the URL from a fresh RtspVideo; no pull
                // or timer is started.
                Url = new RtspVideo(Device).GetFlvUrl();
                return true;
            }
            // On failure, ErrMessage carries whatever the model reported.
            if (!new Models.VideoDeviceModel().VideoDeviceQuery(out List<Data.VideoDeviceDataInfo> Devices, out ErrMessage))
            {
                return false;
            }
            Device = Devices.Where(e => e.Id == Id).FirstOrDefault();
            if (Device == null)
            {
                ErrMessage = "设备不存在!";
                return false;
            }
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    // The response body is discarded; this call only proves the server is
                    // reachable.
                    httpClient.GetStringAsync("http://" + PublicParameters.Ip + ":" + PublicParameters.Port + "/index/api/getMediaList?secret=" + PublicParameters.secret).Wait();
                }
            }
            catch (Exception Ex)
            {
                ErrMessage = "流媒体服务器连接失败!";
                return false;
            }
            RtspVideo Video = new RtspVideo(Device);
            // Added before PullFlow, so a repeated request for the same Id returns through the
            // fast path above.
            VideoDeviceDataInfo.Add(Device);
            // PullFlow is async void and returns at its first await. The URL is handed back before
            // the stream exists on the server.
            Video.PullFlow();
            Url = Video.GetFlvUrl();
            return true;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public static async void Close()
        {
            try
            {

            }
            catch (Exception Ex)
            {

            }
        }

    }
}
