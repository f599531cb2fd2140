/*
 * Holds a reply carrying a status code and a port number.
 */
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery
{
    public class OpenRtpServerRespond
    {
        public int code { get; set; }
        public int port { get; set; }
    }
}
