/*
 * Runs caller-built SQL text against the configured MySQL database through Dapper, with a fresh
 * connection per call; DapperGet maps each result row to T and returns the list, and DapperYz runs
 * a statement and returns its affected-row count. No parameters are bound, so the text must be
 * complete.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Api.QtSever
{
    /// <summary>
    /// GB28181 SIP账户表 t_db_security 的读写(SIPSorceryGb28181 注册/注销时调用)
    /// </summary>
    public class t_SpecialTrainingController
    {
        public static class t_DbSecurity
        {
            /// <summary>
            /// 查询，每行映射为一个T
            /// </summary>
            public static List<T> DapperGet<T>(string sql)
            {
                // Dapper opens the closed connection for the call, and the using block disposes it
                // when the method returns.
                using (var con = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // ToList copies every row into a List before the connection is disposed.
                    return con.Query<T>(sql).ToList();
                }
            }

            /// <summary>
            /// 执行，返回影响行数
            /// </summary>
            public static int DapperYz(string sql)
            {
                using (var con = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // The count comes straight from Dapper's Execute, so it is 0 when the
                    // statement matches no rows.
                    return con.Execute(sql);
                }
            }
        }
    }
}
