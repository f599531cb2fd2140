using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 按键报警返回信息
    /// </summary>
    public class KeyAlarmInfoData
    {
        /// <summary>
        /// 请求序号
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 选中的设备
        /// </summary>
        public List<int> SelectGroup { get; set; }

        /// <summary>
        /// 逃生设备连续告警时间,单位:分
        /// </summary>
        public byte AlarmCount { get; set; }

        /// <summary>
        /// 告警类型分类汇集，最大不能大于60个
        /// </summary>
        public string AlarmText { get; set; }
    }
}
