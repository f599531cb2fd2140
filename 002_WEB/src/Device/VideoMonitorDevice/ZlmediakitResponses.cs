/*
 * Holds a media server reply: a status code, a message, and a data object holding a single key
 * string.
 */
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    public class ZlmediakitResponses    
    {
        public int code { get;set; }    
        public string msg { get; set; } 
        public ZlmediakitResponsesData data { get; set; }
    }
    public class ZlmediakitResponsesData
    {
        public string key { get; set; }    

    }
}
