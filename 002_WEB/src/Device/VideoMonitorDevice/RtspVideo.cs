/*
 * Drives one RTSP camera through the media server's HTTP API. The constructor builds every request
 * URL from the shared VideoDeviceInit.PublicParameters and the device Id. PullFlow asks
 * getMediaList whether the stream exists and, if not, calls addStreamProxy with the camera's RTSP
 * address. After a one-second delay it calls Start, whose 30-second timer keeps polling
 * getMediaList to refresh totalReaderCount and bytesSpeed. Close removes the device from the
 * shared VideoDeviceInit.VideoDeviceDataInfo list and deletes the proxy if the server still lists
 * it. All HTTP errors are caught and discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using static System.Net.Mime.MediaTypeNames;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    /// <summary>
    /// RTSP流拉取
    /// </summary>
    public class RtspVideo
    {
        /// <summary>
        /// RTSP摄像头IP地址
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// RTSP摄像头端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 连接数
        /// </summary>
        public int totalReaderCount { get; set; }
        /// <summary>
        /// 传输速度
        /// </summary>
        public int bytesSpeed { get; set; }

        #region vhost，请求头参数
        /// <summary>
        /// Vhost is "host:port" of the media server. It is sent as the vhost parameter and is also
        /// the prefix of the proxy key in Close.
        /// </summary>
        private string Vhost { get; set; }
        private string AddStreamProxyUrl { get; set; }
        private string AddStreamPusherProxyUrl { get; set; }
        private string FlvUrl { get; set; }
        private string GetMediaListUrl { get; set; }

        #endregion

        /// <summary>
        /// Created by Start. Elapsed runs TimerCall on a thread-pool thread.
        /// </summary>
        private Timer Timer;

        /// <summary>
        /// RTSP拉取类
        /// </summary>
        public RtspVideo(Data.VideoDeviceDataInfo VideoDeviceDataInfo)
        {
            Id = VideoDeviceDataInfo.Id;
            // With server host H, port 8080 and Id 7, Vhost is "H:8080" and FlvUrl is
            // "H:8080/live/7.live.flv", which carries no scheme.
            Vhost = VideoDeviceInit.PublicParameters.Ip + ":" + VideoDeviceInit.PublicParameters.Port;
            AddStreamPusherProxyUrl = "http://" + VideoDeviceInit.PublicParameters.Ip + ":" + VideoDeviceInit.PublicParameters.Port
                + "/index/api/addStreamPusherProxy?secret=" + VideoDeviceInit.PublicParameters.secret + "&schema=rtsp&vhost=" + Vhost +
                "&app=live&enable_hls=1&enable_mp4=1&stream=" + Id;

            // Places the proxied stream under app "live" with stream name Id. PullFlow appends the
            // camera url before sending it.
            AddStreamProxyUrl = "http://" + VideoDeviceInit.PublicParameters.Ip + ":" + VideoDeviceInit.PublicParameters.Port
                + "/index/api/addStreamProxy?secret=" + VideoDeviceInit.PublicParameters.secret + "&schema=rtmp&vhost=" + Vhost +
                 "&app=live&enable_hls=1&enable_mp4=1&stream=" + Id;
            FlvUrl = VideoDeviceInit.PublicParameters.Ip + ":" + VideoDeviceInit.PublicParameters.Port + "/live/" + Id + ".live.flv";
            // Filters on app live, this vhost and stream Id, so a non-empty data list means this
            // device's stream is on the server.
            GetMediaListUrl = "http://" + VideoDeviceInit.PublicParameters.Ip + ":" + VideoDeviceInit.PublicParameters.Port
                + "/index/api/getMediaList?secret=" + VideoDeviceInit.PublicParameters.secret + "&app=live&schema=rtsp&vhost=" + Vhost + "&stream=" + Id;
            Ip = VideoDeviceDataInfo.Ip;
            Port = VideoDeviceDataInfo.Port;
        }
        /// <summary>
        /// 销毁
        /// </summary>
        /// <returns></returns>
        public async void Close()
        {
            // Removal happens before any network call. If no entry matches, FirstOrDefault yields
            // null and List.Remove(null) just returns false.
            VideoDeviceInit.VideoDeviceDataInfo.Remove(VideoDeviceInit.VideoDeviceDataInfo.Where(e => e.Id == Id).FirstOrDefault());
            string Status = null;
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                try
                {
                    Status = await httpClient.GetStringAsync(GetMediaListUrl);
                    // A substring test on the raw response text; the JSON is not parsed here.
                    if (Status.Contains(Id.ToString()))
                    {
                        // The key "vhost/live/Id" is assembled from the same pieces used when the
                        // proxy was added.
                        await httpClient.GetStringAsync("http://" + VideoDeviceInit.PublicParameters.Ip + ":" + VideoDeviceInit.PublicParameters.Port
                            + "/index/api/delStreamProxy?secret=" + VideoDeviceInit.PublicParameters.secret + "&key=" + Vhost + "/live/" + Id);
                    }

                }
                catch (Exception Ex)
                {
                }
            }

        }
        /// <summary>
        /// 开启拉取RTSP推送RTMP
        /// </summary>
        public void Start()
        {
            // Preset to 2 and kept until a poll returns a stream entry.
            totalReaderCount = 2;
            // 30000 ms means a poll every 30 seconds. AutoReset makes it repeat until the timer is
            // stopped.
            Timer = new Timer(30000);
            Timer.AutoReset = true;
            Timer.Elapsed += TimerCall;
            Timer.Start();
        }
        /// <summary>
        /// 定时拉取状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerCall(object sender, ElapsedEventArgs e)
        {
            string Responses = "";
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    // .Result blocks the timer thread. Network failures surface as an
                    // AggregateException, land in the empty catch, and leave the previous counts.
                    Responses = httpClient.GetStringAsync(GetMediaListUrl).Result;
                    GetMediaListInfo R = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMediaListInfo>(Responses);
                    // If data is null, Count() throws ArgumentNullException, which is caught, so
                    // the counts stay unchanged.
                    if (R.code == 0 && R.data.Count() > 0)
                    {
                        totalReaderCount = R.data.FirstOrDefault().totalReaderCount;
                        bytesSpeed = R.data.FirstOrDefault().bytesSpeed;
                    }

                }
            }
            catch (Exception Ex)
            {
            }
        }
        /// <summary>
        /// Returns the string built in the constructor; no request is made.
        /// </summary>
        public string GetFlvUrl()
        {
            return FlvUrl;
        }
        /// <summary>
        /// 拉取RTSP流
        /// </summary>
        /// <returns></returns>
        public async void PullFlow()
        {
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    string Url = AddStreamProxyUrl + "&url=" + "rtsp://" + VideoDeviceInit.PublicParameters.Username + ":" + VideoDeviceInit.PublicParameters.Password + "@" + Ip + ":" + Port + " " + "&rtsp_user=" + VideoDeviceInit.PublicParameters.Username + "&rtsp_pwd=" + VideoDeviceInit.PublicParameters.Password;
                    // Checked first so that an already-present stream is not proxied a second
                    // time.
                    string Status = await httpClient.GetStringAsync(GetMediaListUrl);
                    GetMediaListInfo R = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMediaListInfo>(Status);
                    // The stream is not yet on the server when getMediaList lists nothing, so the
                    // proxy is added.
                    if (R.code != 0 || R.data == null || R.data.Count() == 0)
                    {
                        // The addStreamProxy response is not inspected.
                        Status = await httpClient.GetStringAsync(Url);
                    }

                }
            }
            catch (Exception Ex)
            {
            }
            // Being async void, PullFlow returns to its caller at the first await. Start runs
            // after this delay whether or not the requests failed.
            await Task.Delay(1000);
            Start();
        }
    }
}
