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
    }

    /// <summary>
    /// 无参数请求
    /// </summary>
    public class GeneralParameterlessRequest
    {
        public int RequestId { get; set; }
    }
}
