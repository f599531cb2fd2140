/*
 * Records, lists and closes general alarm notices in the warningnotice table. It also holds
 * SelectNotices, the shared filter used by both this model and EMDWarningNoticeModel. A new notice
 * gets its id from UniqueGenerator and its time from the database clock, and it starts open with
 * Dispose 0. Closing sets Dispose to 1 and stamps DisposeTime. Queries return the newest notices
 * first, limited to a count and to one Dispose state, with times formatted as text.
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
    public class WarningNoticeModel
    {
        /// <summary>
        /// 添加报警
        /// </summary>
        /// <param name="WarningNoticeData">报警信息数组对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool AddWarningNotice(List<WarningNoticeData> WarningNoticeData, out string ErrMessage)
        {
            ErrMessage = "";
            // Each notice is inserted by its own call, so the loop stops at the first failure and
            // notices written before it stay in the table. An empty list returns true without
            // touching the database.
            foreach (WarningNoticeData notice in WarningNoticeData)
            {
                MySqlCommand command = new MySqlCommand("INSERT INTO `warningnotice`(`Id`, `Type`, `Content`, `Time`, `Dispose`) VALUES (@Id, @Type, @Content, NOW(), 0);");
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
                command.Parameters.Add("@Type", MySqlDbType.VarString).Value = notice.Type ?? "";
                command.Parameters.Add("@Content", MySqlDbType.VarString).Value = notice.Content ?? "";
                if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                                command.Parameters.ToArray()) <= 0)
                {
                    ErrMessage = $"数据库错误!";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 查询报警信息
        /// </summary>
        /// <param name="WarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryWarningNotice(out List<WarningNoticeData> WarningNoticeData, int Count, int Dispose, out string ErrMessage)
        {
            // Empty times remove the time filters, so the result is the newest Count notices with
            // the given Dispose value.
            return QueryWarningNoticeSelectTime(out WarningNoticeData, Count, Dispose, "", "", out ErrMessage);
        }

        /// <summary>
        /// 查询尚未处理附近sos的报警信息
        /// </summary>
        /// <returns>返回操作结果</returns>
        public int QueryWarningNoticePersonsSos()
        {
            // Answers 0 without querying.
            return 0;
        }

        /// <summary>
        /// 查询选择时间报警信息
        /// </summary>
        /// <param name="WarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryWarningNoticeSelectTime(out List<WarningNoticeData> WarningNoticeData, int Count, int Dispose, string StartTime, string EndTime, out string ErrMessage)
        {
            WarningNoticeData = new List<WarningNoticeData>();
            DataTable Result;
            // The text passed holds only the columns and FROM; SelectNotices supplies SELECT,
            // WHERE, ORDER BY and LIMIT.
            if (!SelectNotices("`Id`, `Type`, `Content`, `Time`, `Dispose`, `DisposeTime` FROM `warningnotice`", Count, Dispose, StartTime, EndTime, out Result, out ErrMessage))
            {
                return false;
            }
            // A NULL DisposeTime becomes an empty string, but Time must be non-NULL or
            // Convert.ToDateTime throws.
            foreach (DataRow row in Result.Rows)
            {
                WarningNoticeData.Add(new WarningNoticeData
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Type = row["Type"].ToString(),
                    Content = row["Content"].ToString(),
                    Time = Convert.ToDateTime(row["Time"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    Dispose = Convert.ToInt32(row["Dispose"]),
                    DisposeTime = row["DisposeTime"] is DBNull ? "" : Convert.ToDateTime(row["DisposeTime"]).ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
            return true;
        }

        /// <summary>
        /// The newest Count notices of Source ("columns FROM table") that are open (Dispose 0) or
        /// dealt with (Dispose 1), between StartTime and EndTime when given; the EM device notices
        /// use it too.
        /// </summary>
        internal static bool SelectNotices(string Source, int Count, int Dispose, string StartTime, string EndTime, out DataTable Result, out string ErrMessage)
        {
            ErrMessage = "";
            // Result stays null when false is returned for a time-order error, so callers must
            // check the bool before reading it.
            Result = null;
            if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
            {
                if (Convert.ToDateTime(StartTime) > Convert.ToDateTime(EndTime))
                {
                    ErrMessage = $"开始时间不能大于截止时间";
                    return false;
                }
            }
            // Source is joined into the text as given, so it must end with a table name and carry
            // no WHERE of its own. Dispose is always filtered, and each time bound is added only
            // when present. For example, Count 50 and Dispose 1, with an empty StartTime and a set
            // EndTime, gives the 50 newest handled notices at or before EndTime.
            MySqlCommand command = new MySqlCommand("SELECT " + Source + " WHERE `Dispose` = @Dispose"
                + (!string.IsNullOrEmpty(StartTime) ? " AND `Time` >= @StartTime" : "")
                + (!string.IsNullOrEmpty(EndTime) ? " AND `Time` <= @EndTime" : "")
                + " ORDER BY `Time` DESC LIMIT @Count;");
            command.Parameters.Add("@Dispose", MySqlDbType.Int32).Value = Dispose;
            command.Parameters.Add("@StartTime", MySqlDbType.VarString).Value = StartTime;
            command.Parameters.Add("@EndTime", MySqlDbType.VarString).Value = EndTime;
            command.Parameters.Add("@Count", MySqlDbType.Int32).Value = Count;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 关闭报警
        /// </summary>
        /// <param name="id">报警通知ID</param>
        /// <param name="ErrMessage">异常消息</param>
        public bool DisposeWarningNotice(int id, out string ErrMessage)
        {
            ErrMessage = "";
            // Zero affected rows, as for an Id with no notice, returns false with 报警不存在!; the
            // notice does not have to be open.
            MySqlCommand command = new MySqlCommand("UPDATE `warningnotice` SET `Dispose` = 1, `DisposeTime` = NOW() WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = id;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = $"报警不存在!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 关闭全部报警通知信息
        /// </summary>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool DisposeAllWarningNotice(out string ErrMessage)
        {
            ErrMessage = "";
            // Only a negative result fails, so when no notice is open the 0-row update still
            // returns true.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "UPDATE `warningnotice` SET `Dispose` = 1, `DisposeTime` = NOW() WHERE `Dispose` = 0;") < 0)
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            return true;
        }
    }
}
