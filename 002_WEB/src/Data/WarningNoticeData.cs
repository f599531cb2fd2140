namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One alarm notice (WarningNoticeModel, table warningnotice). Dispose is 0 while open, 1 once
    /// dealt with (DisposeTime).
    /// </summary>
    public class WarningNoticeData
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
        public string Time { get; set; }
        public int Dispose { get; set; }
        public string DisposeTime { get; set; }
    }
}
