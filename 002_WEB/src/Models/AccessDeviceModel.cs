/*
 * Keeps the accessdevice table and the in-memory device set held by SDSBfts in step for adding,
 * removing, editing and enabling or disabling a device, and reads the table back for listing.
 * Every write goes to MySQL first through SQLHelper with a parameterised command. SDSBfts is
 * touched only when that statement reports at least one affected row, so a failed or unmatched
 * write leaves memory as it was. Each method returns a bool, and ErrMessage is an out value that
 * stays empty unless the listing query fails or the in-memory change returns text.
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
    /// <summary>
    /// Holds no state of its own: each method builds its own command and reads the connection
    /// string from SystemConfig.Instance() on every call, so an instance can be created per
    /// request.
    /// </summary>
    public class AccessDeviceModel
    {
        public bool AccessDeviceAdd(AccessDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The same Id keys the database row and the SDSBfts entry, and Remove, Change and
            // State later reach the in-memory copy by that number.
            int Id = UniqueGenerator.GenerateUniqueIntId();
            // The row is created enabled with Flag 1, matching the Flag "1" given to the in-memory
            // entry below.
            MySqlCommand command = new MySqlCommand("INSERT INTO `accessdevice`(`Id`, `Name`, `Place`, `DepartmentID`, `DepartmentName`, `LampAddress`, `LampArea`, `LowerLimit`, `UpperLimit`,  `Flag`) VALUES(@Id, @Name, @Place, @DepartmentID, @DepartmentName, @LampAddress, @LampArea, @LowerLimit, @UpperLimit, 1);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            // A null text value becomes an empty string, so this method never sends NULL for Name,
            // Place or DepartmentName.
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Name==null?"": RequestObj.Name;
            command.Parameters.Add("@Place", MySqlDbType.VarString).Value = RequestObj.Place==null ? "": RequestObj.Place;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.DepartmentName==null ? "": RequestObj.DepartmentName;
            command.Parameters.Add("@LampAddress", MySqlDbType.Int32).Value = RequestObj.LampAddress;
            command.Parameters.Add("@LampArea", MySqlDbType.Int32).Value = RequestObj.LampArea;
            command.Parameters.Add("@LowerLimit", MySqlDbType.Int32).Value = RequestObj.LowerLimit;
            command.Parameters.Add("@UpperLimit", MySqlDbType.Int32).Value = RequestObj.UpperLimit;

            // Zero or fewer affected rows counts as failure, and the method returns before memory
            // is touched; ErrMessage stays empty in that case.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // Memory holds the lamp address and area as strings and leaves the limits null even
            // though the row stores them. The result of SDSBfts.Insert becomes this method's
            // result, so a false from Insert is reported after the row already exists.
            return SDSBfts.Insert(new AccessDeviceDataInfo() { 
                Id=Id,
                LampAddress= RequestObj.LampAddress.ToString(),
                LampArea= RequestObj.LampArea.ToString(),
                LowerLimit=null,
                UpperLimit=null,
                Status="未激活",
                Flag="1",
            },RequestObj.DepartmentName);
        }
        public bool AccessDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The row is deleted outright, unlike the access-record tables, where removal only
            // sets Flag to 1.
            MySqlCommand command = new MySqlCommand("DELETE FROM `accessdevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // The outcome of this call is not checked; once the row is gone, the method reports
            // success.
            SDSBfts.Remove(RequestObj.Id);
            return true;
        }
        public bool AccessDeviceQuery(out List<AccessDeviceDataInfo> AccessDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            AccessDeviceDataInfo = new List<AccessDeviceDataInfo>();
            // Columns are read by position in the loop below, so this column order must match the
            // indexes 0 to 9 used there.
            string Sql = "SELECT A.`Id`, A.`Name`, A.`Place`,  A.`DepartmentID`, A.`DepartmentName`, A.`LampAddress`, A.`LampArea`, A.`LowerLimit`, A.`UpperLimit`, A.`Flag` FROM `accessdevice` A;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // An empty table still returns true with an empty list; only a failed query returns
            // false.
            if (Result.Rows.Count > 0)
            {
                foreach (DataRow row in Result.Rows)
                {
                    AccessDeviceDataInfo.Add(new AccessDeviceDataInfo { 
                        Id= Convert.ToInt32(row[0]),
                        Name = row[1].ToString(),
                        Place = row[2].ToString(),
                        DepartmentID = Convert.ToInt32(row[3]),
                        DepartmentName = row[4].ToString(),
                        LampAddress = row[5].ToString(),
                        LampArea = row[6].ToString(),
                        LowerLimit = null,
                        UpperLimit = null,
                        Flag = row[9].ToString()});
                }
            }
            return true;
        }
        public bool AccessDeviceChange(AccessDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Flag is not in the SET list, so editing never enables or disables a device;
            // AccessDeviceState does that.
            MySqlCommand command = new MySqlCommand("UPDATE `accessdevice` SET `Name` = @Name,`Place` = @Place,`DepartmentID` = @DepartmentID,`DepartmentName` = @DepartmentName,`LampAddress` = @LampAddress, `LampArea` = @LampArea , `LowerLimit` = @LowerLimit, `UpperLimit` = @UpperLimit WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Name == null ? "" : RequestObj.Name;
            command.Parameters.Add("@Place", MySqlDbType.VarString).Value = RequestObj.Place == null ? "" : RequestObj.Place;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.DepartmentName == null ? "" : RequestObj.DepartmentName;
            command.Parameters.Add("@LampAddress", MySqlDbType.Int32).Value = RequestObj.LampAddress;
            command.Parameters.Add("@LampArea", MySqlDbType.Int32).Value = RequestObj.LampArea;
            command.Parameters.Add("@LowerLimit", MySqlDbType.Int32).Value = RequestObj.LowerLimit;
            command.Parameters.Add("@UpperLimit", MySqlDbType.Int32).Value = RequestObj.UpperLimit;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // A held entry keeps its Flag, as the row does; one not held takes "1" only for exactly
            // "1". The in-memory message comes back in ErrMessage while the method returns true.
            ErrMessage=SDSBfts.Change(new AccessDeviceDataInfo()
            {
                Id = RequestObj.Id,
                LampAddress = RequestObj.LampAddress.ToString(),
                LampArea = RequestObj.LampArea.ToString(),
                LowerLimit = null,
                UpperLimit = null,
                Flag=SDSBfts.AccessDevices.TryGetValue(RequestObj.Id, out AccessDeviceDataInfo Held) ? Held.Flag : !string.IsNullOrEmpty(RequestObj.Flag) && RequestObj.Flag == "1"? "1" : "0"
            }, RequestObj.DepartmentName);
            return true;
        }
        /// <summary>
        /// State is compared case-sensitively: only the exact string "true" stores 1, while "True",
        /// "false", null or anything else stores 0. The same State string is then passed unchanged
        /// to SDSBfts.ChangeState, and that call's result is returned.
        /// </summary>
        public bool AccessDeviceState(int Id, string State)
        {
            MySqlCommand command = new MySqlCommand("UPDATE `accessdevice` SET `Flag`=@Flag WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Flag", MySqlDbType.Int32).Value = State=="true"?1:0;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                        command.Parameters.ToArray()) <= 0)
            {
                return false;
            }

            return SDSBfts.ChangeState(Id, State);
        }
    }
}
