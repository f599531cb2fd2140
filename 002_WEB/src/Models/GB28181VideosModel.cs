/*
 * Keeps the gb28181videodevice table and SDSGB28181VideosState, the in-memory list of video
 * devices, in step. Adding, removing, editing and enabling or disabling each write MySQL first and
 * change memory only after at least one row was affected; the listing reads the table alone.
 * Unlike the lamp-based models, the full device record, credentials and endpoints included, is
 * mirrored in memory. The State method takes its Id as a string and converts it itself.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DevicesStatus.FreeSWITCH;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class GB28181VideosModel
    {
        /// <summary>
        /// Every field is read from RequestObj.Data, so a request without Data throws before any
        /// SQL runs.
        /// </summary>
        public bool VideoDeviceAdd(GB28181VideoDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The generated Id keys both the row and the in-memory entry, so later Remove and
            // Change calls find it by the same number.
            int Id = UniqueGenerator.GenerateUniqueIntId();
            // New rows start with Flag 1, matching Flag "1" in memory.
            MySqlCommand command = new MySqlCommand("INSERT INTO `gb28181videodevice`(`Id`, `DepartmentID`, `DepartmentName`, `DevUsername`, `DevPassword`, `LocalDomainID`, `ForeignDomainID`, `ForeignIP`, `Port`," +
                "`OutputURI`, `Flag`) VALUES (@Id,@DepartmentID,@DepartmentName,@DevUsername,@DevPassword,@LocalDomainID,@ForeignDomainID,@ForeignIP,@Port, @OutputURI, 1);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.Data.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.Data.DepartmentName==null? "": RequestObj.Data.DepartmentName;
            // Only DepartmentName gets the null-to-empty treatment; the other strings, credentials
            // and addresses included, are passed as given.
            command.Parameters.Add("@DevUsername", MySqlDbType.VarString).Value = RequestObj.Data.DevUsername;
            command.Parameters.Add("@DevPassword", MySqlDbType.VarString).Value = RequestObj.Data.DevPassword;
            command.Parameters.Add("@LocalDomainID", MySqlDbType.VarString).Value = RequestObj.Data.LocalDomainID;
            command.Parameters.Add("@ForeignDomainID", MySqlDbType.VarString).Value = RequestObj.Data.ForeignDomainID;
            command.Parameters.Add("@ForeignIP", MySqlDbType.VarString).Value = RequestObj.Data.ForeignIP;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = RequestObj.Data.Port;
            command.Parameters.Add("@OutputURI", MySqlDbType.VarString).Value = RequestObj.Data.OutputURI;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // Status starts as "未激活". The Insert result is ignored, and true is returned once the
            // row exists.
            SDSGB28181VideosState.Insert(new GB28181VideoDeviceDataInfo()
            {
                Id = Id,
                DepartmentID = RequestObj.Data.DepartmentID,
                DepartmentName = RequestObj.Data.DepartmentName,
                DevUsername = RequestObj.Data.DevUsername,
                DevPassword = RequestObj.Data.DevPassword,
                LocalDomainID = RequestObj.Data.LocalDomainID,
                ForeignDomainID = RequestObj.Data.ForeignDomainID,
                ForeignIP = RequestObj.Data.ForeignIP,
                Port = RequestObj.Data.Port,
                OutputURI = RequestObj.Data.OutputURI,
                Status = "未激活",
                Flag = "1",
            });
            return true;
        }
        public bool VideoDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `gb28181videodevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // This runs only after the delete affected a row; an unknown Id returns false and
            // leaves memory untouched.
            SDSGB28181VideosState.Remove(RequestObj.Id);
            return true;
        }
        /// <summary>
        /// An empty table gives true with an empty list; only a failed query gives false with
        /// ErrMessage set.
        /// </summary>
        public bool VideoDeviceQuery(out List<GB28181VideoDeviceDataInfo> GB28181VideoDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            GB28181VideoDeviceDataInfo = new List<GB28181VideoDeviceDataInfo>();
            // This column order fixes the row indexes 0 to 10 read in the loop. Id, DepartmentID
            // and Port go through Convert.ToInt32 and throw on a NULL cell.
            string Sql = "SELECT  A.`Id`, A.`DepartmentID`, A.`DepartmentName`, A.`DevUsername`, A.`DevPassword`, A.`LocalDomainID`, A.`ForeignDomainID`, A.`ForeignIP`, A.`Port`, A.`OutputURI`, A.`Flag` FROM `gb28181videodevice` A;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            if (Result.Rows.Count > 0)
            {
                foreach (DataRow row in Result.Rows)
                {
                    GB28181VideoDeviceDataInfo.Add(new GB28181VideoDeviceDataInfo { Id = Convert.ToInt32(row[0]), DepartmentID = Convert.ToInt32(row[1]), DepartmentName = row[2].ToString(), DevUsername = row[3].ToString(), DevPassword = row[4].ToString(),
                       LocalDomainID=row[5].ToString(), ForeignDomainID =row[6].ToString(), ForeignIP=row[7].ToString(), Port=Convert.ToInt32(row[8]),OutputURI = row[9].ToString(), Flag=row[10].ToString()});
                }
            }
            return true;
        }
        public bool VideoDeviceChange(GB28181VideoDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("UPDATE `gb28181videodevice` SET `DepartmentID`=@DepartmentID,`DepartmentName`=@DepartmentName,`DevUsername`=@DevUsername,`DevPassword`=@DevPassword, `Port`=@Port, `OutputURI`=@OutputURI WHERE `Id`=@Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.Data.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.Data.DepartmentName==null ? "": RequestObj.Data.DepartmentName;
            command.Parameters.Add("@DevUsername", MySqlDbType.VarString).Value = RequestObj.Data.DevUsername;
            command.Parameters.Add("@DevPassword", MySqlDbType.VarString).Value = RequestObj.Data.DevPassword;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = RequestObj.Data.Port;
            command.Parameters.Add("@OutputURI", MySqlDbType.VarString).Value = RequestObj.Data.OutputURI;

            // Zero affected rows, such as for an unknown Id, returns false before the in-memory
            // entry is looked up.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // The in-memory state's message comes back in ErrMessage while the method still
            // returns true. LocalDomainID, ForeignDomainID, ForeignIP and Flag stay as held, as the
            // UPDATE leaves them; a device not held yet takes them from the request, Flag "1" only
            // for exactly "1".
            SDSGB28181VideosState.Devices.TryGetValue(RequestObj.Data.Id, out GB28181VideoDeviceDataInfo Held);
            // DepartmentName is mirrored as sent, null included, even though the row received an
            // empty string in that case.
            ErrMessage = SDSGB28181VideosState.Change(new GB28181VideoDeviceDataInfo()
            {
                Id = RequestObj.Data.Id,
                DepartmentID = RequestObj.Data.DepartmentID,
                DepartmentName = RequestObj.Data.DepartmentName,
                DevUsername = RequestObj.Data.DevUsername,
                DevPassword = RequestObj.Data.DevPassword,
                LocalDomainID = Held != null ? Held.LocalDomainID : RequestObj.Data.LocalDomainID,
                ForeignDomainID = Held != null ? Held.ForeignDomainID : RequestObj.Data.ForeignDomainID,
                ForeignIP = Held != null ? Held.ForeignIP : RequestObj.Data.ForeignIP,
                Port = RequestObj.Data.Port,
                OutputURI = RequestObj.Data.OutputURI,
                Flag = Held != null ? Held.Flag : (!string.IsNullOrEmpty(RequestObj.Data.Flag) && RequestObj.Data.Flag=="1"?"1":"0"),
            });
            return true;
        }
        /// <summary>
        /// Convert.ToInt32(Id) throws FormatException for a non-numeric Id before any SQL runs. The
        /// original string, not the number, is passed to ChangeState. Only the exact string "true"
        /// stores Flag 1.
        /// </summary>
        public bool VideoDeviceState(string Id, string State)
        {
            MySqlCommand command = new MySqlCommand("UPDATE `gb28181videodevice` SET `Flag`=@Flag WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Convert.ToInt32(Id);
            command.Parameters.Add("@Flag", MySqlDbType.Int32).Value = State=="true"?1:0;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                        command.Parameters.ToArray()) <= 0)
            {
                return false;
            }

            // Once the row is updated, the result of the in-memory change decides the return
            // value.
            return SDSGB28181VideosState.ChangeState(Id, State);
        }
    }
}
