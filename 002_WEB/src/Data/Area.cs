/*
 * Plain data holders: AreaData pairs a request number with one AreaDataInfo record that holds an
 * area's id, name, length, integer location, trolley flag and four float locations.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class AreaData
    {
        public int RequestId { get; set; }
        public AreaDataInfo Data { get; set; }
    }
    public class AreaDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public float Length { get; set; }
        public int Location { get; set; }
        public bool VirtualTrolley { get; set; }
        public float YangongLocation { get; set; }
        public float ErchenLocation { get; set; }
        public float FangshuiLocation { get; set; }
        public float KaiwaLocation { get; set; }
    }
}
