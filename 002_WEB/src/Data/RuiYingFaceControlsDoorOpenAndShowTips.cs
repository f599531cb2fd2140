namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Command sent to a RuiYing face gate to open a lock and show a tip; the two colour arrays are
    /// raw byte values whose layout the device defines.
    /// </summary>
    public class RuiYingFaceControlsDoorOpenAndShowTips
    {
        /// <summary>
        /// 开门类型
        /// </summary>
        public string Type { get; set; }
        
        /// <summary>
        /// 自定义提示文字
        /// </summary>
        public string Customtip { get; set; }

        /// <summary>
        /// 显示时间（秒）
        /// </summary>
        public int Tipstime { get; set; }
        
        /// <summary>
        /// 顶栏与状态栏边框颜色
        /// </summary>
        public byte[] BorderColor { get; set; }

        /// <summary>
        /// 顶栏与状态栏背景色
        /// </summary>
        public byte[] BackgroundColor { get; set; }

        /// <summary>
        /// 第几把锁动作
        /// </summary>
        public int DoorIndex { get; set; }

        /// <summary>
        /// 设备驱动门锁动作前延时（ms）
        /// </summary>
        public int Opendelay { get; set; }
    }
}
