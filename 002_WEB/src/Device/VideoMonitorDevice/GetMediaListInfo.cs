/*
 * Holds the JSON reply of the media server's getMediaList call: a status code, a message and a
 * list of stream entries.
 */
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    public class GetMediaListInfo   
    {
        public int code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// RtspVideo reads only the first entry, and only when code is 0 and the list has items.
        /// </summary>
        public List<GetMediaListDataInfo> data { get; set; }
    }
    public class GetMediaListDataInfo
    {
        public string app { get; set; }
        /// <summary>
        /// 连接数目
        /// </summary>
        public int totalReaderCount { get; set; }
        /// <summary>
        /// 监控Id
        /// </summary>
        public string stream { get; set; }
        /// <summary>
        /// 监控传输速度
        /// </summary>
        public int bytesSpeed { get; set; }
    }
}
