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
                    using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                    {
                        conn.Open();
                    }
                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }
    }
}
