/*
 * Carries one key-alarm device as a single flat object, with RequestId beside the device fields
 * instead of wrapping them in a Data member.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Add/Change request of a key-alarm device, read flat by KeyAlarmDeviceModel.
    /// </summary>
    public class KeyAlarmDeviceData
    {
        public int RequestId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Place { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        /// <summary>
        /// LampAddress and LampArea arrive as ints here, while AccessDeviceDataInfo keeps its lamp
        /// fields as strings.
        /// </summary>
        public int LampAddress { get; set; }
        public int LampArea { get; set; }
        public int ResponseTime { get; set; }
        public int ClosureTime { get; set; }
        public string CloseWarning { get; set; }
        public string OpenWarning { get; set; }
        public string Error { get; set; }
        public string Flag { get; set; }
    }
}
