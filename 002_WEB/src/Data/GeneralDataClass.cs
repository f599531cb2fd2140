using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 请求参数为多个Id
    /// </summary>
    public class GeneralIdDeleteClass
    {
        public int RequestId { get; set; }
        public List<int> IdList { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// 删除部门时为 "0"：先检查部门下是否还有人员
        /// </summary>
        public string Input { get; set; }
        /// <summary>
        /// 删除部门时接收其人员的部门名称
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// 无参数请求
    /// </summary>
    public class GeneralParameterlessRequest
    {
        public int RequestId { get; set; }
    }
}
