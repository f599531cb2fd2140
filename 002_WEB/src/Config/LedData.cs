/*
 * Holds LED display settings: three content switches start enabled, and SyncPeriod stays 0 until
 * set.
 */
namespace 隧道施工人员安全管理系统_WEB_.Config
{
    public class LedData
    {
        public bool OnlinePersons { get; set; }=true;
        public bool OnlineCars { get; set; } = true;
        public bool EMRealTimeData { get; set; } = true;
        public int SyncPeriod { get; set; }
    }
}
