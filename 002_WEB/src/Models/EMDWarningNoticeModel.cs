/*
 * Stores and reads environment-monitoring device alarms in the emdwarningnotice table. Both add
 * methods go through Add, which differs only in the Abnormal flag (0 or 1) it writes. A new alarm
 * takes its time from the database clock and starts open with Dispose 0. Reading goes through
 * WarningNoticeModel.SelectNotices, which owns the filtering, ordering and limit, so this class
 * only maps the returned rows. DisposeAllWarningNotice closes every open alarm in one statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using Dapper;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class EMDWarningNoticeModel
    {
        /// <summary>
        /// 添加常规报警
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool AddNormalEMDWarningNotice(EMDWarningNoticeData EMDWarningNoticeData, out string ErrMessage)
        {
            return Add(EMDWarningNoticeData, 0, out ErrMessage);
        }

        /// <summary>
        /// 添加异常报警
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool AddAbnormalEMDWarningNotice(EMDWarningNoticeData EMDWarningNoticeData, out string ErrMessage)
        {
            return Add(EMDWarningNoticeData, 1, out ErrMessage);
        }

        /// <summary>
        /// Null text fields are stored as empty strings, and the Id comes from UniqueGenerator, not
        /// from the table. Zero affected rows counts as failure, with ErrMessage set to the
        /// database error text.
        /// </summary>
        private bool Add(EMDWarningNoticeData EMDWarningNoticeData, int Abnormal, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `emdwarningnotice`(`Id`, `DeviceName`, `Factor`, `Value`, `Content`, `Abnormal`, `Time`, `Dispose`) VALUES (@Id, @DeviceName, @Factor, @Value, @Content, @Abnormal, NOW(), 0);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            command.Parameters.Add("@DeviceName", MySqlDbType.VarString).Value = EMDWarningNoticeData.DeviceName ?? "";
            command.Parameters.Add("@Factor", MySqlDbType.VarString).Value = EMDWarningNoticeData.Factor ?? "";
            command.Parameters.Add("@Value", MySqlDbType.Float).Value = EMDWarningNoticeData.Value;
            command.Parameters.Add("@Content", MySqlDbType.VarString).Value = EMDWarningNoticeData.Content ?? "";
            command.Parameters.Add("@Abnormal", MySqlDbType.Int32).Value = Abnormal;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询选择时间报警信息
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryWarningNoticeSelectTime(out List<EMDWarningNoticeData> EMDWarningNoticeData, int Count, int Dispose, string StartTime, string EndTime, out string ErrMessage)
        {
            EMDWarningNoticeData = new List<EMDWarningNoticeData>();
            DataTable Result;
            // SelectNotices adds SELECT in front and the WHERE, ORDER BY and LIMIT after, so this
            // text must hold only the column list and the FROM clause. When it fails, its
            // ErrMessage is passed through and Result is not read.
            if (!WarningNoticeModel.SelectNotices("`Id`, `DeviceName`, `Factor`, `Value`, `Content`, `Abnormal`, `Time`, `Dispose`, `DisposeTime` FROM `emdwarningnotice`", Count, Dispose, StartTime, EndTime, out Result, out ErrMessage))
            {
                return false;
            }
            // Columns are read by name, so their order in the list above does not matter here.
            // Time and DisposeTime become yyyy-MM-dd HH:mm:ss text, and a NULL DisposeTime becomes
            // an empty string.
            foreach (DataRow row in Result.Rows)
            {
                EMDWarningNoticeData.Add(new EMDWarningNoticeData
                {
                    Id = Convert.ToInt32(row["Id"]),
                    DeviceName = row["DeviceName"].ToString(),
                    Factor = row["Factor"].ToString(),
                    Value = Convert.ToSingle(row["Value"]),
                    Content = row["Content"].ToString(),
                    Abnormal = Convert.ToInt32(row["Abnormal"]),
                    Time = Convert.ToDateTime(row["Time"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    Dispose = Convert.ToInt32(row["Dispose"]),
                    DisposeTime = row["DisposeTime"] is DBNull ? "" : Convert.ToDateTime(row["DisposeTime"]).ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
            return true;
        }

        /// <summary>
        /// 查询报警信息
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryEMDWarningNotice(out List<EMDWarningNoticeData> EMDWarningNoticeData, int Count, int Dispose, out string ErrMessage)
        {
            // Empty start and end times drop both time filters. The result is the newest Count
            // alarms with the given Dispose value: for example, Count 20 and Dispose 0 gives the
            // 20 most recent open alarms.
            return QueryWarningNoticeSelectTime(out EMDWarningNoticeData, Count, Dispose, "", "", out ErrMessage);
        }

        /// <summary>
        /// 关闭全部报警通知信息
        /// </summary>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool DisposeAllWarningNotice(out string ErrMessage)
        {
            ErrMessage = "";
            // Only a negative result is a failure. When no alarm is open, the update touches 0
            // rows and the call still succeeds. DisposeTime is stamped with the database clock.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "UPDATE `emdwarningnotice` SET `Dispose` = 1, `DisposeTime` = NOW() WHERE `Dispose` = 0;") < 0)
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            return true;
        }
    }
}
