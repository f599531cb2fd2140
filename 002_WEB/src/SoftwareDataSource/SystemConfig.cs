using System.Configuration;

namespace 隧道施工人员安全管理系统_WEB_.SoftwareDataSource
{
    /// <summary>
    /// 系统配置：从程序旁的 App.config (appSettings) 读取
    /// </summary>
    public class SystemConfig
    {
        private static SystemConfig _instance;

        public static SystemConfig Instance()
        {
            return _instance ??= new SystemConfig();
        }

        /// <summary>
        /// 数据库连接字符串 (appSettings: DBCon)
        /// </summary>
        public string DBCon { get; } = ConfigurationManager.AppSettings["DBCon"];
    }
}
