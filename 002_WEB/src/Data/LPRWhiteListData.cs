namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Request envelope pairing a RequestId with one white-listed car.
    /// </summary>
    public class LPRWhiteListData
    {
        public int RequestId { get; set; }
        public LPRWhiteListDataInfo Data { get; set; }
    }
    /// <summary>
    /// A car let into the tunnel; CarStatistics.LPRWhiteList keys it by PlateNumber.
    /// </summary>
    public class LPRWhiteListDataInfo
    {
        public int Id { get; set; }
        public string PlateNumber { get; set; }
        public string Name { get; set; }
    }
}
