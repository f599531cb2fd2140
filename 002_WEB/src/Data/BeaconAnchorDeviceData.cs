/*
 * Holds a request identifier together with one beacon anchor device record, both as plain settable
 * properties with no validation or behaviour of their own. The record combines placement values
 * (area, a scalar location and X/Y/Z coordinates), connection settings (address, server, port,
 * interval) and department links, all left at type defaults except two flags.
 */
using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class BeaconAnchorDeviceData
    {
        public int RequestId { get; set; }
        public BeaconAnchorDeviceDataInfo Data { get; set; }
    }
    public class BeaconAnchorDeviceDataInfo
    {
        public int Id { get; set; }
        public int CDkey { get; set; }
        public string State { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Area { get; set; }
        public float Location { get; set; }
        public float CoordinateX { get; set; }
        public float CoordinateY { get; set; }
        public float CoordinateZ { get; set; }
        public string Subdomain { get; set; }
        /// <summary>
        /// Starts as true, as does Export below, so a new instance or one filled by a serializer
        /// that omits these properties reports true rather than false.
        /// </summary>
        public bool Entrance { get; set; } = true;
        public bool Export { get; set; } = true;
        /// <summary>
        /// RSSI信号强度
        /// </summary>
        public int Rssi { get; set; }
        public string Address { get; set; }
        public string Server { get; set; }
        public int Interval { get; set; }
        public int Port { get; set; }
        public string Place { get; set; }
        public string Description { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string Status { get; set; }
        public string Flag { get; set; }
    }
}
