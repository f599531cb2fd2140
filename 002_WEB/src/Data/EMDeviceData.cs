namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Request envelope pairing a RequestId with one environment-monitoring device.
    /// </summary>
    public class EMDeviceData
    {
        public int RequestId { get; set; }
        public EMDeviceDataInfo Data { get; set; }
    }
    /// <summary>
    /// Environment-monitoring device polled over Modbus TCP at IPAddress:PortNumber every Period
    /// seconds; Address 0 or 1 selects the register block, Type 1 is a combustible-gas monitor.
    /// </summary>
    public class EMDeviceDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public string IPAddress { get; set; }
        public int PortNumber { get; set; }
        public byte SlaveAddress { get; set; }
        public int Address { get; set; }
        public float Period { get; set; }
        public string Subdomain { get; set; }
    }
}
