using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 统计容器的数据库读写（Dapper）
    /// </summary>
    public static class ExeDapper
    {
        /// <summary>
        /// 安全预警等级表
        /// </summary>
        public const string SAFETY_WARNING_LEVEL_TABLE = "safetywarninglevel";

        /// <summary>
        /// 子系统列表查询：0 虚拟步位设备，1 作业区（安全距离区段）
        /// </summary>
        public static bool SubnauticSearch<T>(ref List<T> list, int type)
        {
            string table = type == 0 ? "virtualstepdevice" : "safedistancesection";
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    list = conn.Query<T>($"SELECT * FROM `{table}` ORDER BY `Id`;").ToList();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"ExeDapper.SubnauticSearch {table}", ex);
                return false;
            }
        }

        /// <summary>
        /// 查询状态行，没有则执行插入语句补上；返回是否查到
        /// </summary>
        public static bool DapCheckStateSearch(string sql, string insertSql)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    if (conn.Query(sql).Any())
                        return true;
                    conn.Execute(insertSql);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.DapCheckStateSearch", ex);
                return false;
            }
        }
    }
}
