namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Add/Change request of an access device, read flat by AccessDeviceModel.
    /// </summary>
    public class AccessDeviceData
    {
        public int RequestId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Place { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public int LampAddress { get; set; }
        public int LampArea { get; set; }
        public int LowerLimit { get; set; }
        public int UpperLimit { get; set; }
        public string Flag { get; set; }
    }

    /// <summary>
    /// One access device as stored and kept in memory.
    /// </summary>
    public class AccessDeviceDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Place { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string LampAddress { get; set; }
        public string LampArea { get; set; }
        public int? LowerLimit { get; set; }
        public int? UpperLimit { get; set; }
        public string Status { get; set; }
        public string Flag { get; set; }
        /// <summary>Serial number, infrared door address and card controller address (AccessDeviceInit).</summary>
        public string SerialNo { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public RedAlarmDeviceInfo RedAlarmDevice { get; set; }
    }

    /// <summary>Address of the card controller (AoPoSdk connects to ConsoleIp:ConsolePort).</summary>
    public class RedAlarmDeviceInfo
    {
        public string ConsoleIp { get; set; }
        public int ConsolePort { get; set; }
    }
}
