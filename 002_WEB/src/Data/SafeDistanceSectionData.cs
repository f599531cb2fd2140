/*
 * Pairs a request id with one section record; Data stays null unless set.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class SafeDistanceSectionData
    {
        public int RequestId { get; set; }
        public SafeDistanceSectionDataInfo Data { get; set; }

    }
}
