/*
 * Reads and soft-deletes access history for vehicles and people. Each query first rejects a start
 * time later than the end time. It then builds its SQL by concatenating optional filters, runs it
 * through SQLHelper.ExecuteDataTable and turns each row into a record object: LogHelper
 * deserializes a JSON column, and the remaining columns are copied over the top. Every query
 * leaves out rows whose Flag is '1', and the two remove methods set exactly that Flag instead of
 * deleting, so removed records drop out of listings but stay in the table.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class AccessRecordModel
    {
        /// <summary>
        /// There are three ways to return false: a start time after the end time, a failed query
        /// with ErrMessage set, or no rows at all with ErrMessage left empty. The empty message is
        /// what separates an empty result from the two error cases.
        /// </summary>
        public bool QueryCarsAccessRecord(out List<CarsRecordData> CarsRecordData, out string ErrMessage, int count, string PlateNumber, string StartTime, string EndTime)
        {
            ErrMessage = "";
            CarsRecordData = new List<CarsRecordData>();
            if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
            {
                // Both times go through Convert.ToDateTime, so a value that does not parse throws
                // out of the method instead of returning false. When only one of the two is given,
                // no comparison is made.
                if (Convert.ToDateTime(StartTime) > Convert.ToDateTime(EndTime))
                {
                    ErrMessage = $"开始时间不能大于截止时间";
                    return false;
                }
            }
            // not(`Flag` <=> '1') uses MySQL's null-safe equality, so rows with a NULL Flag are
            // kept along with rows holding any value other than '1'. The plate filter compares the
            // PlateNumber extracted from the stored JSON with the parameter.
            string Sql = "SELECT A.`CarAccessRecordBasic`, A.`CameraType`, A.`CameraID`, A.`SnapTime`, A.`GateNo`, A.`CarOutput` FROM (SELECT * FROM CarsAccessRecord WHERE not(`Flag` <=> '1')) A"+ (!string.IsNullOrEmpty(PlateNumber) ? $" WHERE JSON_EXTRACT(CarAccessRecordBasic, '$.PlateNumber') = @PlateNumber" : "")
                +(!string.IsNullOrEmpty(StartTime)? $" ORDER BY A.`SnapTime` DESC LIMIT  0,{count};": $" ORDER BY A.`SnapTime` DESC LIMIT {count},{count};"); 
            MySqlCommand command = new MySqlCommand(Sql);
            // The parameter is always added; when PlateNumber is empty, the SQL contains no
            // @PlateNumber and the value goes unused.
            command.Parameters.Add("@PlateNumber", MySqlDbType.VarString).Value = PlateNumber;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            if (Result.Rows.Count > 0)
            {
                foreach (DataRow row in Result.Rows)
                {
                    CarsRecordData CarsRecordData_;
                    // Camera type, camera id, snap time, gate and output come from the table
                    // columns and overwrite whatever the JSON held for those fields.
                    LogHelper.TryDeserializeCarsRecordData(row[0].ToString(), out CarsRecordData_);
                    CarsRecordData_.CameraType = row[1].ToString();
                    CarsRecordData_.CameraID = row[2].ToString();
                    CarsRecordData_.SnapTime=row[3].ToString();
                    CarsRecordData_.GateNo=row[4].ToString();
                    CarsRecordData_.Output = row[5].ToString();
                    CarsRecordData.Add(CarsRecordData_);
                }
                return true;
            }
            return false;
        }
        public bool QueryPersonsAccessRecord(out List<PersonsRecordData> PersonsRecordData, out string ErrMessage, int count, string Name,int CardId , string StartTime, string EndTime)
        {
            ErrMessage = "";
            PersonsRecordData = new List<PersonsRecordData>();
            if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
            {
                if (Convert.ToDateTime(StartTime) > Convert.ToDateTime(EndTime))
                {
                    ErrMessage = $"开始时间不能大于截止时间";
                    return false;
                }
            }
            // Name takes priority over CardId: when Name is given, the CardId part adds nothing,
            // so at most one WHERE clause is built. A CardId of 0 means no card filter. Example:
            // Name "" and CardId 1001 give WHERE JSON_EXTRACT(WorkerALLInfo, '$.CardId') = 1001.
            string Sql = "SELECT A.`WorkerALLInfo`, A.`CameraType`, A.`CameraID`, A.`SnapTime`, A.`GateNo`, A.`Direction`, A.`State`FROM (SELECT * FROM PersonsAccessRecord WHERE not(`Flag` <=> '1')) A"+ (!string.IsNullOrEmpty(Name) ? $" WHERE JSON_EXTRACT(WorkerALLInfo, '$.Name') = @Name" : "")
                + (!string.IsNullOrEmpty(Name)?"": (CardId!=0 ? $" WHERE JSON_EXTRACT(WorkerALLInfo, '$.CardId') = {CardId}" : ""))
                + (!string.IsNullOrEmpty(StartTime) ? $" ORDER BY A.`SnapTime` DESC LIMIT  0,{count};" : $" ORDER BY A.`SnapTime` DESC LIMIT {count},{count};");
            MySqlCommand command = new MySqlCommand(Sql);
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Name;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            if (Result.Rows.Count > 0)
            {
                foreach (DataRow row in Result.Rows)
                {
                    PersonsRecordData PersonsRecordData_;
                    LogHelper.TryDeserializePersonsRecordData(row[0].ToString(), out PersonsRecordData_);
                    PersonsRecordData_.CameraType = row[1].ToString();
                    PersonsRecordData_.CameraID = row[2].ToString();
                    PersonsRecordData_.SnapTime = row[3].ToString();
                    PersonsRecordData_.GateNo = row[4].ToString();
                    PersonsRecordData_.Direction = row[5].ToString();
                    PersonsRecordData_.State = row[6].ToString();
                    // AccessMethod is fixed to "0" for every record returned here and by the
                    // attendance query.
                    PersonsRecordData_.AccessMethod = "0";
                    PersonsRecordData.Add(PersonsRecordData_);
                }
                return true;
            }
            return false;
        }
        public bool QueryAttendancePersonsAccessRecord(out List<PersonsRecordData> PersonsRecordData, out string ErrMessage, int count, string Branch, string Position, string StartTime, string EndTime)
        {
            ErrMessage = "";
            PersonsRecordData = new List<PersonsRecordData>();
            if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
            {
                if (Convert.ToDateTime(StartTime) > Convert.ToDateTime(EndTime))
                {
                    ErrMessage = $"开始时间不能大于截止时间";
                    return false;
                }
            }
            // Joins attendance rows from accessmonstatistics (minus those flagged '1') to
            // personnel with PositionCategory 1 on CardId; the inner join drops attendance rows
            // with no such person. The person JSON is built in SQL so it deserializes like
            // WorkerALLInfo. The camera columns come back NULL, and ToString turns them into empty
            // strings. The WHERE has up to two parts and gets AND only when both are present.
            // Example: Position "P" alone gives WHERE B.`Position`=@Position, and adding Branch
            // gives WHERE B.`Position`=@Position AND C.`Name`=@Branch.
            string Sql = "SELECT JSON_OBJECT('Name',E.`Name`,'CardId',E.`CardId`,'Position',E.`Position`,'Branch',E.`BranchName`), NULL, NULL, D.`AccessTime`, D.`GateNo`, D.`Direction`, D.`State`FROM" +
                " (SELECT A.`AccessTime`,A.`GateNo`,A.`Direction`,A.`State`,A.CardId FROM (SELECT * FROM accessmonstatistics WHERE not(`Flag` <=> '1')) A) D" +
                " INNER JoIN (SELECT B.`Name`,B.`Sex`,B.`Position`,B.`CardId`,B.`Operating`,C.`Name` BranchName,C.`Id` BranchId FROM (SELECT * FROM Personnel WHERE PositionCategory=1) B LEFT JOIN branch C ON C.`Name`=B.`Branch` " +
                (!string.IsNullOrEmpty(Branch)||!string.IsNullOrEmpty(Position)? $"WHERE": "")
                + (!string.IsNullOrEmpty(Position) ? $" B.`Position`=@Position" :"")
                + (!string.IsNullOrEmpty(Position)&& !string.IsNullOrEmpty(Branch)? $" AND" : "")
                + (!string.IsNullOrEmpty(Branch) ? $" C.`Name`=@Branch" : "")
                + ") E ON E.CardId=D.CardId" +
                (!string.IsNullOrEmpty(StartTime) ? $" ORDER BY D.`AccessTime` DESC LIMIT  0,{count};" : $" ORDER BY D.`AccessTime` DESC LIMIT {count},{count};");
            MySqlCommand command = new MySqlCommand(Sql);
            command.Parameters.Add("@Position", MySqlDbType.VarString).Value = Position;
            command.Parameters.Add("@Branch", MySqlDbType.VarString).Value = Branch;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            if (Result.Rows.Count > 0)
            {
                foreach (DataRow row in Result.Rows)
                {
                    PersonsRecordData PersonsRecordData_;
                    LogHelper.TryDeserializePersonsRecordData(row[0].ToString(), out PersonsRecordData_);
                    PersonsRecordData_.CameraType = row[1].ToString();
                    PersonsRecordData_.CameraID = row[2].ToString();
                    // AccessTime fills SnapTime, so attendance records come back in the same shape
                    // as the camera-based person records.
                    PersonsRecordData_.SnapTime = row[3].ToString();
                    PersonsRecordData_.GateNo = row[4].ToString();
                    PersonsRecordData_.Direction = row[5].ToString();
                    PersonsRecordData_.State = row[6].ToString();
                    PersonsRecordData_.AccessMethod = "0";
                    PersonsRecordData.Add(PersonsRecordData_);
                }
                return true;
            }
            return false;
        }
        public bool RemovePersonAccessRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Soft delete: Flag 1 hides the row from QueryPersonsAccessRecord but keeps it in the
            // table. An Id that matches no row returns false with ErrMessage empty.
            MySqlCommand command = new MySqlCommand("UPDATE `PersonsAccessRecord` SET `Flag`=1 WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }
        public bool RemoveCarAccessRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The same soft delete for vehicle records; afterwards QueryCarsAccessRecord no longer
            // returns the row.
            MySqlCommand command = new MySqlCommand("UPDATE `CarsAccessRecord` SET `Flag`=1 WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
