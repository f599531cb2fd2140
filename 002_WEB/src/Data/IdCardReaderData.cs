using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Result of one ID-card read, as HuaXuReader fills it; Base64Str is the photo as a base64 JPEG.
    /// </summary>
    public class IdCardReaderData
    {
        public string Name { get; set; } //姓名
        public string Sex { get; set; } // 性别
        public string Nation { get; set; } // 民族
        public DateTime Birthday { get; set; } // 出生日期
        public string IDCard { get; set; } // 身份证
        public string Address { get; set; } // 住址
        public DateTime ValidStartTime { get; set; } // 有效期开始
        public DateTime ValidEndTime { get; set; } // 有效期截止
        public int Age { get; set; } // 年龄
        public string Base64Str { get; set; } // 照片
    }
}
