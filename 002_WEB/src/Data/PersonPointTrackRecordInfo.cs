/*
 * Holds one track point for a card: its ID and name, a distance, X/Y/Z coordinates, area and
 * subdomain, with the time kept as a string.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class PersonPointTrackRecordInfo
    {
        public int CardId { get; set; }
        public string Name { get; set; }
        public float Distance { get; set; }
        public float CoordinateX { get; set; }
        public float CoordinateY { get; set; }
        public float CoordinateZ { get; set; }
        public string Area { get; set; }
        public string Subdomain { get; set; }
        public string Time { get; set; }
    }
}
