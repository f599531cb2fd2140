/*
 * Describes the tunnel map setup: a list of tunnel sections, map images held as base64 text, and a
 * spline lookup table with its segment length. Each MapAreaData section pairs an area with named
 * points, their distances and a numbered order of triangle coordinates. The config's own members
 * are public fields, while the section and image types wrap private fields in properties.
 */
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 巷道数据
    /// </summary>
    public class MapAreaConfigData
    {
        public List<MapAreaData> track;
        public List<MapImg> map_img;
        /// <summary>
        /// 样条查询表 (csv 文件路径)
        /// </summary>
        public string QueryTable;
        /// <summary>
        /// 样条表每段的米数; 为 1 时整米都不查表
        /// </summary>
        public int SplineProportion = 1;

    }
    /// <summary>
    /// 巷道数据
    /// </summary>
    public class MapAreaData
    {
        private string area;
        private List<string> point;
        /// <summary>
        /// Distance is a separate list from Point, and nothing here keeps the two the same length,
        /// so pairing them by index depends on the code that fills them.
        /// </summary>
        private List<float> distance;
        /// <summary>
        /// 三角坐标的顺序
        /// </summary>
        private Dictionary<int, string> distanceConversion;
        public string Area { get => area; set => area = value; }
        public List<string> Point { get => point; set => point = value; }
        public List<float> Distance { get => distance; set => distance = value; }

        public Dictionary<int, string> DistanceConversion { get => distanceConversion; set => distanceConversion = value; }
    }

    public class MapImg
    {
        private string base64Str;

        public string base64_str { get => base64Str; set => base64Str = value; }
    }
}
