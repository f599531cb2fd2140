/*
 * Keeps the keyalarmdevice table and the key-alarm entries held by SDSBfts in step, in the same
 * order as the access-device model: the parameterised MySQL write runs first, and memory changes
 * only when at least one row was affected. Memory receives the lamp address and area plus the
 * response and closure times, converted to strings. Name, place and the CloseWarning, OpenWarning
 * and Error texts stay only in the table. The listing reads all thirteen columns back by position.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DevicesStatus.Bft;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class KeyAlarmDeviceModel
    {
        /// <summary>
        /// A null RequestObj throws before any SQL runs; the numeric fields go into Int32
        /// parameters as given.
        /// </summary>
        public bool KeyAlarmDeviceAdd(KeyAlarmDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // One Id keys both the row and the SDSBfts entry, so Remove, Change and State can
            // reach both.
            int Id = UniqueGenerator.GenerateUniqueIntId();
            // Rows start enabled with Flag 1, matching Flag "1" in memory.
            MySqlCommand command = new MySqlCommand("INSERT INTO `keyalarmdevice`(`Id`, `Name`,`Place`, `DepartmentID`, `DepartmentName`, `LampAddress`, `LampArea`, `ResponseTime`, `ClosureTime`, `CloseWarning`, `OpenWarning`, `Error`, `Flag`) " +
                                                   "VALUES (@Id,@Name,@Place,@DepartmentID,@DepartmentName,@LampAddress,@LampArea,@ResponseTime,@ClosureTime,@CloseWarning,@OpenWarning,@Error, 1);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Name == null ? "" : RequestObj.Name;
            command.Parameters.Add("@Place", MySqlDbType.VarString).Value = RequestObj.Place == null ? "" : RequestObj.Place;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.DepartmentName == null ? "" : RequestObj.DepartmentName;
            command.Parameters.Add("@LampAddress", MySqlDbType.Int32).Value = RequestObj.LampAddress;
            command.Parameters.Add("@LampArea", MySqlDbType.Int32).Value = RequestObj.LampArea;
            // ResponseTime and ClosureTime are stored as integers here but mirrored as strings;
            // for example, 30 becomes "30".
            command.Parameters.Add("@ResponseTime", MySqlDbType.Int32).Value = RequestObj.ResponseTime;
            command.Parameters.Add("@ClosureTime", MySqlDbType.Int32).Value = RequestObj.ClosureTime;
            // Each text column receives an empty string in place of null.
            command.Parameters.Add("@CloseWarning", MySqlDbType.VarString).Value = RequestObj.CloseWarning == null ? "" : RequestObj.CloseWarning;
            command.Parameters.Add("@OpenWarning", MySqlDbType.VarString).Value = RequestObj.OpenWarning == null ? "" : RequestObj.OpenWarning;
            command.Parameters.Add("@Error", MySqlDbType.VarString).Value = RequestObj.Error == null ? "" : RequestObj.Error;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // Status starts as "未激活". The Insert result is not used, so success depends only on
            // the INSERT having affected a row.
            SDSBfts.Insert(new KeyAlarmDeviceDataInfo()
            {
                Id = Id,
                LampAddress = RequestObj.LampAddress.ToString(),
                LampArea = RequestObj.LampArea.ToString(),
                ResponseTime = RequestObj.ResponseTime.ToString(),
                ClosureTime = RequestObj.ClosureTime.ToString(),
                Status = "未激活",
                Flag = "1",
            }, RequestObj.DepartmentName);
            return true;
        }
        public bool KeyAlarmDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The row is deleted outright by Id; no soft-delete flag is used for these devices.
            MySqlCommand command = new MySqlCommand("DELETE FROM `keyalarmdevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // This is called only after the delete removed a row, and its own outcome is ignored.
            SDSBfts.Remove(RequestObj.Id);
            return true;
        }
        /// <summary>
        /// An empty table gives true with an empty list; only a failed query sets ErrMessage and
        /// gives false.
        /// </summary>
        public bool KeyAlarmDeviceQuery(out List<KeyAlarmDeviceDataInfo> KeyAlarmDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            KeyAlarmDeviceDataInfo = new List<KeyAlarmDeviceDataInfo>();
            // The positions 0 to 12 used in the loop follow this column order, so adding a column
            // means changing both.
            string Sql = "SELECT  A.`Id`, A.`Name`, A.`Place`,  A.`DepartmentID`, A.`DepartmentName`, A.`LampAddress`, A.`LampArea`, A.`ResponseTime`, A.`ClosureTime`, A.`CloseWarning`, A.`OpenWarning`, A.`Error`, A.`Flag` FROM `keyalarmdevice` A;";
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
                    // Only Id and DepartmentID are converted to int, and they throw on NULL; the
                    // other cells become strings, with NULL giving an empty string.
                    KeyAlarmDeviceDataInfo.Add(new KeyAlarmDeviceDataInfo { Id = Convert.ToInt32(row[0]), Name = row[1].ToString(), Place = row[2].ToString(),
                        DepartmentID = Convert.ToInt32(row[3]), DepartmentName = row[4].ToString(), LampAddress = row[5].ToString(), LampArea = row[6].ToString(), ResponseTime=row[7].ToString(), ClosureTime=row[8].ToString(), 
                        CloseWarning= row[9].ToString(), OpenWarning= row[10].ToString(), Error= row[11].ToString(), Flag= row[12].ToString()});
                }
            }
            return true;
        }
        public bool KeyAlarmDeviceChange(KeyAlarmDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Flag is not in the SET list, so editing keeps the current enable state;
            // KeyAlarmDeviceState changes it.
            MySqlCommand command = new MySqlCommand("UPDATE `keyalarmdevice` SET `Name`=@Name,`Place`=@Place,`DepartmentID`=@DepartmentID,`DepartmentName`=@DepartmentName,`LampAddress`=@LampAddress,`LampArea`=@LampArea,`ResponseTime`=@ResponseTime,`ClosureTime`=@ClosureTime,`CloseWarning`=@CloseWarning,`OpenWarning`=@OpenWarning,`Error`=@Error WHERE `Id`=@Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Name == null ? "" : RequestObj.Name;
            command.Parameters.Add("@Place", MySqlDbType.VarString).Value = RequestObj.Place == null ? "" : RequestObj.Place;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.DepartmentName == null ? "" : RequestObj.DepartmentName;
            command.Parameters.Add("@LampAddress", MySqlDbType.Int32).Value = RequestObj.LampAddress;
            command.Parameters.Add("@LampArea", MySqlDbType.Int32).Value = RequestObj.LampArea;
            command.Parameters.Add("@ResponseTime", MySqlDbType.Int32).Value = RequestObj.ResponseTime;
            command.Parameters.Add("@ClosureTime", MySqlDbType.Int32).Value = RequestObj.ClosureTime;
            command.Parameters.Add("@CloseWarning", MySqlDbType.VarString).Value = RequestObj.CloseWarning == null ? "" : RequestObj.CloseWarning;
            command.Parameters.Add("@OpenWarning", MySqlDbType.VarString).Value = RequestObj.OpenWarning == null ? "" : RequestObj.OpenWarning;
            command.Parameters.Add("@Error", MySqlDbType.VarString).Value = RequestObj.Error == null ? "" : RequestObj.Error;

            // Zero affected rows, such as for an unknown Id, returns false before memory is read.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // A held entry keeps its Flag, as the row does; one not held takes "1" only for exactly
            // "1". The in-memory message is returned while the method still reports success.
            ErrMessage = SDSBfts.Change(new KeyAlarmDeviceDataInfo()
            {
                Id = RequestObj.Id,
                LampAddress = RequestObj.LampAddress.ToString(),
                LampArea = RequestObj.LampArea.ToString(),
                ResponseTime = RequestObj.ResponseTime.ToString(),
                ClosureTime = RequestObj.ClosureTime.ToString(),
                Flag=SDSBfts.KeyAlarmDevices.TryGetValue(RequestObj.Id, out KeyAlarmDeviceDataInfo Held) ? Held.Flag : !string.IsNullOrEmpty(RequestObj.Flag) && RequestObj.Flag=="1"?"1":"0",
            }, RequestObj.DepartmentName);
            return true;
        }
        /// <summary>
        /// Only the exact string "true" stores Flag 1, while "True", "false", null and anything
        /// else store 0. State is passed unchanged to SDSBfts.ChangeState after the row is updated,
        /// and that call decides the result.
        /// </summary>
        public bool KeyAlarmDeviceState(int Id, string State)
        {
            MySqlCommand command = new MySqlCommand("UPDATE `keyalarmdevice` SET `Flag`=@Flag WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Flag", MySqlDbType.Int32).Value = State == "true" ? 1 : 0;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                        command.Parameters.ToArray()) <= 0)
            {
                return false;
            }

            return SDSBfts.ChangeState(Id, State);
        }
    }
}
