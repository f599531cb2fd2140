/*
 * Supplies the ZLMediaKit server address, port and secret, plus the RTSP camera login, read from
 * appSettings once when VideoDeviceInit's static field is first initialised. A missing string
 * setting stays null.
 */
using System.Configuration;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    public partial class VideoDeviceInit
    {
        /// <summary>
        /// 流媒体服务器(ZLMediaKit)参数，取自配置文件
        /// </summary>
        public static ZlmediakitParameters PublicParameters = new ZlmediakitParameters();
    }

    /// <summary>
    /// 流媒体服务器地址、端口、密钥，及拉取RTSP流用的摄像头账号(appSettings: ZlmediakitIp, ZlmediakitPort,
    /// ZlmediakitSecret, RtspUsername, RtspPassword)
    /// </summary>
    public class ZlmediakitParameters
    {
        public string Ip { get; set; } = ConfigurationManager.AppSettings["ZlmediakitIp"];
        /// <summary>
        /// A missing ZlmediakitPort gives 80, and a non-integer value makes int.Parse throw while
        /// the object is built.
        /// </summary>
        public int Port { get; set; } = int.Parse(ConfigurationManager.AppSettings["ZlmediakitPort"] ?? "80");
        public string secret { get; set; } = ConfigurationManager.AppSettings["ZlmediakitSecret"];
        public string Username { get; set; } = ConfigurationManager.AppSettings["RtspUsername"];
        public string Password { get; set; } = ConfigurationManager.AppSettings["RtspPassword"];
    }
}
