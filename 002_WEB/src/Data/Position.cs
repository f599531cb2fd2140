/*
 * Plain data holders: PositionData pairs a request number with one PositionDataInfo record that
 * holds a position's id, name, superior branch, time-out value and icon string.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class PositionData
    {
        public int RequestId { get; set; }
        public PositionDataInfo Data { get; set; }
    }

    public class PositionDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SuperiorBranch { get; set; }
        public int TimeOut { get; set; }
        public string Icon { get; set; }
    }
}
