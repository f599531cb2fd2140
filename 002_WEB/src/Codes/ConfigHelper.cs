namespace 隧道施工人员安全管理系统_WEB_.Codes
{
    /// <summary>
    /// Fixed reply texts (CarStatistics.Init).
    /// </summary>
    public static class ConfigHelper
    {
        public const string 重载成功 = "重载成功";
    }
}
