namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Voice prompt the QuareLio device plays aloud.
    /// </summary>
    public class QuareLioFaceControlsTTS
    {
        /// <summary>
        /// 播音文本
        /// </summary>
        public string text {  get; set; }
    }
}
