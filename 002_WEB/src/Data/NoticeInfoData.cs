using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 后台发送通知返回信息
    /// </summary>
    public class NoticeInfoData
    {
        /// <summary>
        /// 请求序号
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 选中的设备
        /// </summary>
        public List<int> SelectDevice { get; set; }

        /// <summary>
        /// 选中的类型
        /// </summary>
        public int SelectType { get; set; }

        /// <summary>
        /// 选中的模式
        /// </summary>
        public int SelectMode { get; set; }

        /// <summary>
        /// 选中的时长（秒）
        /// </summary>
        public int SelectTime { get; set; }
    }
}
