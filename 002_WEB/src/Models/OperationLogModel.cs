/*
 * Writes and reads operation log entries. OperationLogAdd inserts each entry of a batch with its
 * own generated Id, and OperationLogQuery builds its SQL from WHERE 1=1 plus whichever time bounds
 * are present, returning entries with the time formatted as text.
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
    /// Operation log storage (table operationlog), written from the queue of UserApplication/OperationLog.
    /// </summary>
    public class OperationLogModel
    {
        public bool OperationLogAdd(List<OperationLogDataInfo> RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // An empty batch writes nothing and returns true. The loop stops at the first failed
            // insert and keeps the entries already written.
            foreach (OperationLogDataInfo log in RequestObj)
            {
                MySqlCommand command = new MySqlCommand("INSERT INTO `operationlog`(`Id`, `Api`, `ApiName`, `Success`, `Operation`, `Time`) VALUES (@Id, @Api, @ApiName, @Success, @Operation, @Time);");
                // Each entry gets a fresh Id; any Id on the incoming entry is not used.
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
                // Null text fields are stored as empty strings.
                command.Parameters.Add("@Api", MySqlDbType.VarString).Value = log.Api ?? "";
                command.Parameters.Add("@ApiName", MySqlDbType.VarString).Value = log.ApiName ?? "";
                // Success is stored as 1 or 0 and read back as true only for 1.
                command.Parameters.Add("@Success", MySqlDbType.Int32).Value = log.Success ? 1 : 0;
                command.Parameters.Add("@Operation", MySqlDbType.VarString).Value = log.Operation ?? "";
                // Time is bound as text exactly as the entry carries it.
                command.Parameters.Add("@Time", MySqlDbType.VarString).Value = log.Time;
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
        /// The entries between the times given (either may be empty), newest first. The time bounds
        /// are not parsed: the database compares them with the entries' times.
        /// </summary>
        public bool OperationLogQuery(out List<OperationLogDataInfo> OperationLogData, string start_time, string end_time, out string ErrMessage)
        {
            OperationLogData = new List<OperationLogDataInfo>();
            ErrMessage = "";
            // With only start_time the text is WHERE 1=1 AND `Time` >= @start_time ORDER BY `Time`
            // DESC;
            MySqlCommand command = new MySqlCommand("SELECT `Id`, `Api`, `ApiName`, `Success`, `Operation`, `Time` FROM `operationlog` WHERE 1=1"
                + (!string.IsNullOrEmpty(start_time) ? " AND `Time` >= @start_time" : "")
                + (!string.IsNullOrEmpty(end_time) ? " AND `Time` <= @end_time" : "")
                + " ORDER BY `Time` DESC;");
            // Both bounds are bound even when their clause is absent.
            command.Parameters.Add("@start_time", MySqlDbType.VarString).Value = start_time;
            command.Parameters.Add("@end_time", MySqlDbType.VarString).Value = end_time;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // Time comes back as yyyy-MM-dd HH:mm:ss text; a NULL Time or Success makes
                // Convert throw.
                OperationLogData.Add(new OperationLogDataInfo
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Api = row["Api"].ToString(),
                    ApiName = row["ApiName"].ToString(),
                    Success = Convert.ToInt32(row["Success"]) == 1,
                    Operation = row["Operation"].ToString(),
                    Time = Convert.ToDateTime(row["Time"]).ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
            return true;
        }
    }
}
