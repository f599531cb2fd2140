/*
 * Wraps one video device record with a request identifier; both classes are plain containers with
 * no defaults or checks, so every unset field stays null or zero.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class GB28181VideoDeviceData
    {
        public int RequestId { get; set; }
        public GB28181VideoDeviceDataInfo Data { get; set; }
    }
    public class GB28181VideoDeviceDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Area { get; set; }
        public float Location { get; set; }
        public string State { get; set; }
        public string SipUserName { get; set; }
        public string SipUserPassword { get; set; }
        public string VideoUrl { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string DevUsername { get; set; }
        public string DevPassword { get; set; }
        /// <summary>
        /// The local and foreign domain IDs, ForeignIP and Port are independent values; nothing
        /// here ties them together or checks their format.
        /// </summary>
        public string LocalDomainID { get; set; }
        public string ForeignDomainID { get; set; }
        public string ForeignIP { get; set; }
        public int Port { get; set; }
        public string OutputURI { get; set; }
        public string Status { get; set; }
        public string Flag { get; set; }
    }
}
