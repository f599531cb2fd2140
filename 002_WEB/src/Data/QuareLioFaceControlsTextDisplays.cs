namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One text line for the QuareLio display; names mirror the device's JSON fields.
    /// </summary>
    public class QuareLioFaceControlsTextDisplays
    {
        /// <summary>
        /// 语音大屏/不支持
        /// </summary>
        public QuareLioFaceControlsTextDisplaysPosition position { get; set; }
        /// <summary>
        /// 存活时间
        /// </summary>
        public int alive_time { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public int font_size { get; set; }
        /// <summary>
        /// 间距大小
        /// </summary>
        public int font_spacing { get; set; }
        /// <summary>
        /// 字体颜色
        /// </summary>
        public string font_color { get; set; }
        /// <summary>
        /// 显示内容
        /// </summary>
        public string text { get; set; }
    }
}
