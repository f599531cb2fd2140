using System;
using System.Collections.Concurrent;
using 隧道施工人员安全管理系统_WEB_.Codes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 广播开关配置文件
    /// </summary>
    public class KeyAlarmSetData
    {
        /// <summary>
        /// 包序号
        /// </summary>
        public byte SequenceId { set; get; } = 0x00;

        /// <summary>
        /// 广播器分组编号
        /// </summary>
        public byte GroupNumber { get; set; } = 0x00;

        /// <summary>
        /// 广播次数
        /// </summary>
        public byte AlarmCount { set; get; } = 0x00;

        /// <summary>
        /// 显示文字
        /// </summary>
        public string Text { set; get; } = string.Empty;

        /// <summary>
        /// 发送次数
        /// </summary>
        public int SendCount { set; get; } = 0;

        /// <summary>
        /// 发送数据
        /// </summary>
        public byte[] CreateSendData { set; get; } = Array.Empty<Byte>();
    }
}
