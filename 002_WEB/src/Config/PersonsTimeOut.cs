namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary>
    /// 人员超时配置
    /// </summary>
    public class PersonsTimeOut
    {
        /// <summary>  /// 启用  /// </summary>
        public bool AutoExit { get; set; } = true;
        /// <summary> /// 人员重复进入间隔(分钟，超过则可再次录入) /// </summary>
        public int PersonRepeatEntranceTime { get; set; } = 0;
        /// <summary> /// 人员离开超时判定起始时间(分钟) /// </summary>
        public int PersonExitLocationStart { get; set; } = 0;
        /// <summary> /// 人员离开超时判定结束时间(分钟) /// </summary>
        public int PersonExitLocationEnd { get; set; } = 0;
        /// <summary> /// 人员进入超时判定起始时间(分钟) /// </summary>
        public int PersonEnterLocationStart { get; set; } = 0;
        /// <summary> /// 人员进入超时判定结束时间(分钟) /// </summary>
        public int PersonEnterLocationEnd { get; set; } = 0;
        /// <summary> /// 人员超时累积进入次数 /// </summary>
        public int PersonEnterCount { get; set; } = 0;
        /// <summary>  /// 轨迹数据库保存多个人员相同进出记录  /// </summary>
        public bool MultipleEntryExitRecords { get; set; } = true;
    }
}
