namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Request envelope pairing a RequestId with one environment factor.
    /// </summary>
    public class EMFactorData
    {
        public int RequestId { get; set; }
        public EMFactorDataInfo Data { get; set; }
    }
    /// <summary>
    /// One value read from the device at Ip: Length registers from Address on. Value is the last
    /// reading and is null until the device has been read; it is not stored.
    /// </summary>
    public class EMFactorDataInfo
    {
        public int uuid { get; set; }
        public string Ip { get; set; }
        public string Name { get; set; }
        public int Address { get; set; }
        public int? Length { get; set; }
        public string Color { get; set; }
        public float? Value { get; set; }
    }
}
