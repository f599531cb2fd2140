/*
 * One message for a group's display, with its number and time; it holds no logic.
 */
using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class KeyAlarmLedDisplayData
    {
        public string GroupName { get; set; }
        public int Number { get; set; }
        public string Message { get; set; }
        public DateTime Time { get; set; }
    }
}
