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
    }
}
