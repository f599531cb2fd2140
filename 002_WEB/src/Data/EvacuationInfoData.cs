using System;
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 后台应急逃生设备返回信息
    /// </summary>
    public class EvacuationInfoData
    {
        /// <summary>
        /// 请求序号
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 模式
        /// </summary>
        public int Mode { get; set; }

        /// <summary>
        /// 类别
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 逃生设备连续通告时间,单位:秒
        /// </summary>
        public int Time { get; set; }

        /// <summary>
        /// 卡号列表
        /// </summary>
        public List<int> CardIdList { get; set; }
    }
}
