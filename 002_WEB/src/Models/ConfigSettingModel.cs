using log4net;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.HttpServer;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Configuration read and update; both calls report success with an empty ErrMessage.
    /// </summary>
    public class ConfigSettingModel
    {
        public bool ConfigSettingUpdata(string text, string username, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
        public static void CopyModel(object target, object source)
        {
        }

        /// <summary>
        /// WebConfig comes back null even though the method returns true, so callers must check it
        /// before use.
        /// </summary>
        public bool GetConfigSetting(out WebConfig WebConfig, out string ErrMessage)
        {
            WebConfig = null;
            ErrMessage = "";
            return true;
        }
    }
}
