/*
 * Reads and deletes factor value records. Both query overloads build their SQL from the Select
 * constant, whose WHERE 1=1 lets each optional filter be appended as AND, and TimeRange adds
 * whichever time bounds are present. The shared Query then checks the bounds, binds them, runs the
 * statement and converts each row. Every filter parameter is bound even when its clause was left
 * out.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Factor value record queries and removal (table emfactorvaluerecord).
    /// </summary>
    public class EMFactorValueRecordModel
    {
        /// <summary>
        /// The newest count values of the device and factor named (either may be empty: all) between
        /// the times given (either may be empty).
        /// </summary>
        public bool EMFactorValueQuery(out List<EMFactorDataValueRecord> EMFactorDataValueRecord, out string ErrMessage, string DeviceName, string Factor, int count, string StartTime, string EndTime)
        {
            // With DeviceName D1, an empty Factor, only StartTime given and count 10, the text is
            // Select followed by AND `DeviceName` = @DeviceName AND `Time` >= @StartTime ORDER BY
            // `Time` DESC LIMIT @count;
            MySqlCommand command = new MySqlCommand(Select
                + (!string.IsNullOrEmpty(DeviceName) ? " AND `DeviceName` = @DeviceName" : "")
                + (!string.IsNullOrEmpty(Factor) ? " AND `Factor` = @Factor" : "")
                + TimeRange(StartTime, EndTime) + " ORDER BY `Time` DESC LIMIT @count;");
            command.Parameters.Add("@DeviceName", MySqlDbType.VarString).Value = DeviceName;
            command.Parameters.Add("@Factor", MySqlDbType.VarString).Value = Factor;
            command.Parameters.Add("@count", MySqlDbType.Int32).Value = count;
            return Query(out EMFactorDataValueRecord, out ErrMessage, command, StartTime, EndTime);
        }

        /// <summary>
        /// Overload keyed by numeric ids: every value of that device's factor between the times,
        /// oldest first (a curve).
        /// </summary>
        public bool EMFactorValueQuery(out List<EMFactorDataValueRecord> EMFactorDataValueRecord, out string ErrMessage, int DevId, int FacId, string StartTime, string EndTime)
        {
            // The device and factor filters always apply here and there is no LIMIT, so the whole
            // time range comes back.
            MySqlCommand command = new MySqlCommand(Select + " AND `DevId` = @DevId AND `FacId` = @FacId" + TimeRange(StartTime, EndTime) + " ORDER BY `Time` ASC;");
            command.Parameters.Add("@DevId", MySqlDbType.Int32).Value = DevId;
            command.Parameters.Add("@FacId", MySqlDbType.Int32).Value = FacId;
            return Query(out EMFactorDataValueRecord, out ErrMessage, command, StartTime, EndTime);
        }
        public bool RemoveEMFactorValueRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `emfactorvaluerecord` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero rows deleted gives the missing-record message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = $"记录不存在!";
                return false;
            }
            return true;
        }

        private const string Select = "SELECT `Id`, `DevId`, `DeviceName`, `FacId`, `Factor`, `Value`, `Time` FROM `emfactorvaluerecord` WHERE 1=1";

        private static string TimeRange(string StartTime, string EndTime)
        {
            return (!string.IsNullOrEmpty(StartTime) ? " AND `Time` >= @StartTime" : "")
                + (!string.IsNullOrEmpty(EndTime) ? " AND `Time` <= @EndTime" : "");
        }

        private static bool Query(out List<EMFactorDataValueRecord> EMFactorDataValueRecord, out string ErrMessage, MySqlCommand command, string StartTime, string EndTime)
        {
            ErrMessage = "";
            EMFactorDataValueRecord = new List<EMFactorDataValueRecord>();
            // The order check runs only when both bounds are present. Convert.ToDateTime throws a
            // FormatException on text it cannot parse, and that exception is not caught here.
            if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
            {
                if (Convert.ToDateTime(StartTime) > Convert.ToDateTime(EndTime))
                {
                    ErrMessage = $"开始时间不能大于截止时间";
                    return false;
                }
            }
            // The bounds are bound as text, unparsed; the database compares them with `Time`.
            command.Parameters.Add("@StartTime", MySqlDbType.VarString).Value = StartTime;
            command.Parameters.Add("@EndTime", MySqlDbType.VarString).Value = EndTime;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // Columns are read by name, so their order in Select may change freely; Time is
            // returned as yyyy-MM-dd HH:mm:ss text, and a NULL in a numeric column or Time makes
            // Convert throw.
            foreach (DataRow row in Result.Rows)
            {
                EMFactorDataValueRecord.Add(new EMFactorDataValueRecord
                {
                    Id = Convert.ToInt32(row["Id"]),
                    DevId = Convert.ToInt32(row["DevId"]),
                    DeviceName = row["DeviceName"].ToString(),
                    FacId = Convert.ToInt32(row["FacId"]),
                    Factor = row["Factor"].ToString(),
                    Value = Convert.ToSingle(row["Value"]),
                    Time = Convert.ToDateTime(row["Time"]).ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
            return true;
        }
    }
}
