/*
 * Holds one named record with an area string and six float values, a base and five anchors, as
 * plain settable properties.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class GeneralSafaDistanceData
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 基坑范围
        /// </summary>
        public string Area { get; set;}

        public float Base { get; set; }

        /// <summary>
        /// The five anchors are separate properties, not a collection, so each is set by name.
        /// </summary>
        public float Anchor1 { get; set; }

        public float Anchor2 { get; set; }

        public float Anchor3 { get; set; }

        public float Anchor4 { get; set; }

        public float Anchor5 { get; set; }
    }
}
