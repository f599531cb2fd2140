/*
 * Plain data holders: BranchData pairs a request number with one BranchDataInfo record that holds
 * a branch's id, name, principal and contact way.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class BranchData
    {
        public int RequestId { get; set; }
        public BranchDataInfo Data { get; set; }
    }

    public class BranchDataInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Principal { get; set; }
        public string ContactWay { get; set; }
    }

}
