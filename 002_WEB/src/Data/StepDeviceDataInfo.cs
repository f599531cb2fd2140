using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Position-tracking device record; Location is a float distance, reached over Ip and Port.
    /// </summary>
    public class StepDeviceDataInfo
    {
        public int Id { get; set; }
        public string CDkey { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public string Area { get; set; }
        public float Location { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Address and link of the device's client (LC_STEP): the record's Ip and Port; the
        /// program connects as a TCP client.
        /// </summary>
        public string TCPHost => Ip;
        public int TCPPort => Port;
        public string Way => "TCPClient";
    }
}
