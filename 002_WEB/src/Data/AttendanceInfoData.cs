/*
 * Plain data holders for attendance: one person's name with a list of enter and exit sessions,
 * plus a per-card entry count at a given time.
 */
using System;
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 考勤对象
    /// </summary>
    public class AttendanceRecordInfo
    {
        public string Name { get; set; }

        public List<AttendanceRecordInfoData> Data { get; set; }
    }

    /// <summary>
    /// 考勤详情对象
    /// </summary>
    public class AttendanceRecordInfoData
    {
        public string EnterTime { get; set; }
        public string ExportTime { get; set; }
        /// <summary>
        /// Set separately from the two time strings; nothing here computes it from them or checks
        /// it against them.
        /// </summary>
        public double TotalTimeMinute { get; set; }
    }

    public class PersonEnterCountInfo
    {
        public int CardId { get; set; }

        public int Count { get; set; }

        public DateTime Time { get; set; }
    }

}
