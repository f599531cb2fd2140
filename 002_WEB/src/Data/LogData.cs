/*
 * Holds one log entry, with its time kept as text, the user name and the details.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class LogData
    {
        public string Time { get; set; }
        public string UserName { get; set; }
        public string Details { get; set; }
    }
}
