/*
 * Reads and deletes personnel positioning records in the personspointrecords table. The two public
 * queries share one private Query and differ only in sort direction, with the same optional card
 * and time filters. Time strings are checked for order before any SQL is built. Each row becomes a
 * PersonsPonitRecordData whose Time is kept as a DateTime rather than text.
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

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class PersonsPointRecordModel
    {
        /// <summary>
        /// 定位基站记录信息
        /// </summary>
        /// <param name="PersonsPonitRecordData">定位基站记录信息对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <param name="count">行数</param>
        /// <param name="CardId">卡ID</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>返回操作结果</returns>
        public bool QueryPersonsPointRecord(out List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage, int count, int CardId, string StartTime, string EndTime)
        {
            // the newest count records
            return Query(out PersonsPonitRecordData, out ErrMessage, count, CardId, StartTime, EndTime, "DESC");
        }

        /// <summary>
        /// Records of one card (CardId 0: all) between the times given (either may be empty),
        /// count of them in the order given by Order, as AccessRecordModel reads its records.
        /// </summary>
        private bool Query(out List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage, int count, int CardId, string StartTime, string EndTime, string Order)
        {
            ErrMessage = "";
            PersonsPonitRecordData = new List<PersonsPonitRecordData>();
            // The order check runs only when both times are given. Each one must parse as a date,
            // or Convert.ToDateTime throws out of this method.
            if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
            {
                if (Convert.ToDateTime(StartTime) > Convert.ToDateTime(EndTime))
                {
                    ErrMessage = $"开始时间不能大于截止时间";
                    return false;
                }
            }
            // WHERE 1=1 lets each optional filter be appended with AND. CardId 0 means no card
            // filter, and an empty time means no bound on that side. For example, CardId 0 with an
            // empty StartTime and a set EndTime yields only the Time <= @EndTime condition. Order
            // is placed into the text directly, so it must be ASC or DESC, as the two callers
            // pass.
            MySqlCommand command = new MySqlCommand("SELECT `Id`, `CardId`, `Name`, `Area`, `Subdomain`, `Distance`, `Time` FROM `personspointrecords` WHERE 1=1"
                + (CardId != 0 ? " AND `CardId` = @CardId" : "")
                + (!string.IsNullOrEmpty(StartTime) ? " AND `Time` >= @StartTime" : "")
                + (!string.IsNullOrEmpty(EndTime) ? " AND `Time` <= @EndTime" : "")
                + $" ORDER BY `Time` {Order} LIMIT @count;");
            // All four parameters are added whichever filters the text holds. The time strings are
            // sent as text for MySQL to compare with the Time column.
            command.Parameters.Add("@CardId", MySqlDbType.Int32).Value = CardId;
            command.Parameters.Add("@StartTime", MySqlDbType.VarString).Value = StartTime;
            command.Parameters.Add("@EndTime", MySqlDbType.VarString).Value = EndTime;
            command.Parameters.Add("@count", MySqlDbType.Int32).Value = count;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                PersonsPonitRecordData.Add(new PersonsPonitRecordData
                {
                    Id = Convert.ToInt32(row["Id"]),
                    CardId = Convert.ToInt32(row["CardId"]),
                    Name = row["Name"].ToString(),
                    Area = row["Area"].ToString(),
                    Subdomain = row["Subdomain"].ToString(),
                    Distance = Convert.ToSingle(row["Distance"]),
                    Time = Convert.ToDateTime(row["Time"])
                });
            }
            return true;
        }

        /// <summary>
        /// 删除定位记录信息
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool RemovePersonPointRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Deletes by primary Id. When no row has that Id, 0 rows are deleted and the call
            // fails with the record-not-found message.
            MySqlCommand command = new MySqlCommand("DELETE FROM `personspointrecords` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = $"记录不存在!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 定位基站追踪记录
        /// </summary>
        /// <param name="PersonsPonitRecordData">定位基站记录信息对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <param name="count">行数</param>
        /// <param name="CardId">卡ID</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>返回操作结果</returns>
        public bool QueryPersonsPointTrackRecord(out List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage, int count, int CardId, string StartTime, string EndTime)
        {
            // a track runs from the first point on
            return Query(out PersonsPonitRecordData, out ErrMessage, count, CardId, StartTime, EndTime, "ASC");
        }
    }
}
