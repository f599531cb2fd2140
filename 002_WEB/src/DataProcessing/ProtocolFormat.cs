namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 主机下发协议帧格式（按键报警帧 21 字节）：
    /// 第 7 字节包序，第 8 字节命令类型，第 9 字节组号，第 10 字节报警次数，
    /// 第 11 字节为自命令类型起的数据长度（13），第 12~20 字节文本
    /// </summary>
    public static class ProtocolFormat
    {
        /// <summary>
        /// 帧内字段位置
        /// </summary>
        public enum DataIndex
        {
            SequenceId = 7,
            CmdType = 8,
        }

        /// <summary>
        /// 主机下发命令类型
        /// </summary>
        public enum HostCmdType : byte
        {
            KeyAlarmControlCmdType = 0x30,
        }
    }
}
