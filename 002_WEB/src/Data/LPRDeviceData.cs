/*
 * Only RequestId sits in the envelope; LPRDeviceDataInfo holds the camera's own fields: Ip and
 * Port, area, subdomain, a float Location and a text Direction.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Request envelope pairing a RequestId with one number-plate camera.
    /// </summary>
    public class LPRDeviceData
    {
        public int RequestId { get; set; }
        /// <summary>
        /// Stays null when the request sends no Data object.
        /// </summary>
        public LPRDeviceDataInfo Data { get; set; }
    }
    public class LPRDeviceDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Area { get; set; }
        public string Subdomain { get; set; }
        public float Location { get; set; }
        public string Direction { get; set; }
    }
}
