namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Result of one ID-card read; Picture is kept as a string.
    /// </summary>
    public class IdCardReaderData
    {
        public string Name { get; set; } //姓名
        public string Sex { get; set; } // 性别
        public string IdCard { get; set; } // 身份证
        public int Age { get; set; } // 年龄
        public string Picture { get; set; } // 照片
    }
}
