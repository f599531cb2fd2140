namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Virtual tracking device placed by Location plus X, Y, Z coordinates instead of a network
    /// address.
    /// </summary>
    public class VirtualStepDeviceDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public string Area { get; set; }
        public float Location { get; set; }
        public float CoordinateX { get; set; }
        public float CoordinateY { get; set; }
        public float CoordinateZ { get; set; }
        public string Subdomain { get; set; }
        /// <summary>
        /// Members PersonsStatistics reads: start distance of the area, its minimum, safe-distance
        /// area and alarm distance.
        /// </summary>
        public float Distance { get; set; }
        public float MinDistance { get; set; }
        public string Subtunnel { get; set; }
        public float AlarmDistance { get; set; }

    }
}
