/*
 * Holds shared base settings: a database check that opens a fresh connection on each read, and
 * entry and exit rule values read from appSettings once, when the class is first used. A missing
 * number reads as 0, and a flag is on only for the exact text "true".
 */
using System.Configuration;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 基础数据
    /// </summary>
    public static class 基础数据
    {
        /// <summary>
        /// 数据库是否可用：能否打开到设置中数据库的连接
        /// </summary>
        public static bool 数据库是否可用
        {
            get
            {
                try
                {
                    // The connection is disposed as soon as Open succeeds, so only the ability to
                    // connect is tested and no query runs.
                    using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                    {
                        conn.Open();
                    }
                    return true;
                }
                catch (System.Exception)
                {
                    // Any exception, including one from a bad connection string, reads as
                    // unavailable.
                    return false;
                }
            }
        }

        /// <summary>
        /// 人员最短再入间隔（秒），0 不限（设置 PersonsEnterIntervalTime）
        /// </summary>
        public static int PersonsEnterIntervalTime = int.Parse(ConfigurationManager.AppSettings["PersonsEnterIntervalTime"] ?? "0");
        /// <summary>
        /// 是否启用单日入次数限制（设置 PersonsEnterCountRule）
        /// </summary>
        public static bool 是否启用总人数限制规则 = ConfigurationManager.AppSettings["PersonsEnterCountRule"] == "true";
        /// <summary>
        /// 单日最高入出次数（设置 PersonsDayMaxCount）
        /// </summary>
        public static int 单日最高总人数 = int.Parse(ConfigurationManager.AppSettings["PersonsDayMaxCount"] ?? "0");
        /// <summary>
        /// 是否启用单日出次数限制（设置 PersonsExportCountRule）
        /// </summary>
        public static bool 是否启用人员出限制规则 = ConfigurationManager.AppSettings["PersonsExportCountRule"] == "true";
    }
}
