/*
 * Holds a media server reply with a status code, a message and untyped data.
 */
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery
{
    public class AddStreamPusherProxyRespond    
    {
        public int code { get; set; }   
        public string msg { get; set; } 
        public object data { get; set; }
    }
}
