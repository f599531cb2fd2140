/*
 * Wraps one video device record with a request identifier; the record holds device and channel
 * IDs, network address, login details and two stream URLs, none with defaults.
 */
using System;
using System.Web;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class VideoDeviceData
    {
        public int RequestId { get; set; }
        public VideoDeviceDataInfo Data { get; set; }
    }
    public class VideoDeviceDataInfo
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string ChannelId { get; set; }
        public string Name { get; set; }
        public string Area { get; set; }
        public float Location { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Version { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string Platform { get; set; }
        /// <summary>
        /// RtspUrl and VideoUrl are separate strings; nothing here derives one from the other.
        /// </summary>
        public string RtspUrl { get; set; }
        public string VideoUrl { get; set; }
    }
}
