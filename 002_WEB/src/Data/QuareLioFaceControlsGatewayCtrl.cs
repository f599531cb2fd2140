namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Selects which gateway device acts; ctrl_mode is a string even though the door-open value is
    /// 1.
    /// </summary>
    public class QuareLioFaceControlsGatewayCtrl
    {
        /// <summary>
        /// - 设备类型，当前默认
        /// </summary>
        public string device_type { get; set; }
        /// <summary>
        /// - 具体设备序号
        /// </summary>
        public int device_no { get; set; }
        /// <summary>
        /// -- 门禁开门为 1
        /// </summary>
        public string ctrl_mode { get; set; }
    }
}
