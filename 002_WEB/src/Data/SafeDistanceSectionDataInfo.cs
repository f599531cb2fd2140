/*
 * Plain record of one section bounded by two cards, with start and end locations, a warn distance
 * and a total distance.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class SafeDistanceSectionDataInfo
    {
        public int Id { get; set; }
        public int BaseId { get; set; }
        public int SectionStartCardId { get; set; }
        public int SectionEndCardId { get; set; }
        /// <summary>
        /// Nothing here checks that SectionDistance matches the gap between the start and end
        /// locations.
        /// </summary>
        public float SectionStartLocation { get; set; }
        public float SectionEndLocation { get; set; }
        public float SectionWarnDistance { get; set; }
        public string SectionName { get; set; }
        public string SectionEndName { get; set; }
        public float SectionDistance { get; set; }
        public string SurroundingRock { get; set; }
    }
}
