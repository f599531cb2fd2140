/*
 * Runs one SQL statement per call on a new connection that is disposed when the call ends, so
 * calls share no connection state. Each failure is caught, logged with the statement text and
 * turned into a return value (-1, false or null). Callers therefore check the result instead of
 * catching exceptions. ToArray copies a command's parameters so they can be passed to another
 * call.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.SoftwareDataSource
{
    /// <summary>
    /// MySQL/MariaDB 访问：每次调用打开一个连接，执行一条语句
    /// </summary>
    public static class SQLHelper
    {
        /// <summary>
        /// 执行增删改，返回受影响的行数；出错返回 -1
        /// </summary>
        public static int ExecuteNonQuery(string conn, string sql, params MySqlParameter[] ps)
        {
            try
            {
                using (MySqlConnection connection = new MySqlConnection(conn))
                using (MySqlCommand command = new MySqlCommand(sql, connection))
                {
                    command.Parameters.AddRange(ps);
                    connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"数据库执行出错: {sql}", ex);
                return -1;
            }
        }

        /// <summary>
        /// 执行查询，结果放入 dt；出错返回 false
        /// </summary>
        public static bool ExecuteDataTable(string conn, string sql, out DataTable dt, params MySqlParameter[] ps)
        {
            // dt is set before the try, so a caller that gets false still has a table object, not
            // null.
            dt = new DataTable();
            try
            {
                using (MySqlConnection connection = new MySqlConnection(conn))
                using (MySqlCommand command = new MySqlCommand(sql, connection))
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
                {
                    command.Parameters.AddRange(ps);
                    // Fill opens the closed connection itself and closes it afterwards, which is
                    // why this method has no Open call.
                    adapter.Fill(dt);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"数据库查询出错: {sql}", ex);
                return false;
            }
        }

        /// <summary>
        /// 返回第一行第一列；无结果或出错返回 null
        /// </summary>
        public static object ExecuteScalar(string conn, string sql, params MySqlParameter[] ps)
        {
            try
            {
                using (MySqlConnection connection = new MySqlConnection(conn))
                using (MySqlCommand command = new MySqlCommand(sql, connection))
                {
                    command.Parameters.AddRange(ps);
                    connection.Open();
                    // No rows gives null, and a NULL column value gives DBNull.Value. An error
                    // also gives null, so null alone cannot tell an empty result from a failure.
                    return command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"数据库查询出错: {sql}", ex);
                return null;
            }
        }

        /// <summary>
        /// 参数集合转数组 (复制每个参数，原命令仍持有它们)
        /// </summary>
        public static MySqlParameter[] ToArray(this MySqlParameterCollection parameters)
        {
            MySqlParameter[] array = new MySqlParameter[parameters.Count];
            for (int i = 0; i < parameters.Count; i++)
            {
                // Each parameter is cloned, so the returned array holds new objects separate from
                // the original collection.
                array[i] = parameters[i].Clone();
            }
            return array;
        }
    }
}
