namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 施工配置返回信息
    /// </summary>
    public class SetWorkConfigInfoData
    {
        /// <summary>
        /// 请求序号
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 工时时长 (单位：小时)
        /// </summary>
        public int WorkTime { get; set; }
    }
}
