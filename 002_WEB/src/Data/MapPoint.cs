/*
 * Holds plain numbers only: X, Y, width and height as floats, lat and lng as doubles, and z_index
 * as an int. Nothing here checks their ranges.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 地图上的点位
    /// </summary>
    public class MapPoint
    {
        public string AreaId { get; set; }
        public string Subdomain { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public int z_index { get; set; }
    }
}
