using System.Configuration;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 常量（设置）
    /// </summary>
    public static class 常量
    {
        /// <summary>
        /// 推送人员状态变化信息（设置 PushPersonsStateChange）
        /// </summary>
        public static bool 推送人员状态变化信息 = ConfigurationManager.AppSettings["PushPersonsStateChange"] == "true";
    }
}
