/*
 * Holds the getMediaList reply that CreateFlvUrl checks; only code is read.
 */
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery
{
    public class GetMediaListRespond   
    {
        public int code { get; set; }
        public string vhost { get;set; }
        public object data { get;set; }
    }
}
