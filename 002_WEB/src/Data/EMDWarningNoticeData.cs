namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One gas-monitor alarm notice (EMDWarningNoticeModel, table emdwarningnotice): Abnormal is
    /// 0 for an ordinary alarm, 1 for an abnormal one. Dispose is 0 while open, 1 once dealt with.
    /// </summary>
    public class EMDWarningNoticeData
    {
        public int Id { get; set; }
        public string DeviceName { get; set; }
        public string Factor { get; set; }
        public float Value { get; set; }
        public string Content { get; set; }
        public int Abnormal { get; set; }
        public string Time { get; set; }
        public int Dispose { get; set; }
        public string DisposeTime { get; set; }
    }
}
