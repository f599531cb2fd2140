/*
 * Maintains the BluetoothBeaconAnchorDevice table and mirrors each change into
 * SDBeaconAnchorDevice, the in-memory set of beacon anchors. Each write runs first in MySQL with a
 * parameterised command, and the in-memory step follows only when at least one row was affected.
 * Address, server, interval and port go to memory together with the department name, while name,
 * place and description stay only in the table. The listing reads the table alone.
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
    public class BeaconAnchorDeviceModel
    {
        /// <summary>
        /// Every field is read from RequestObj.Data, so a request without Data throws
        /// NullReferenceException before any SQL runs.
        /// </summary>
        public bool BeaconAnchorDeviceAdd(BeaconAnchorDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // One generated Id keys both the row and the in-memory entry.
            int Id = UniqueGenerator.GenerateUniqueIntId();
            MySqlCommand command = new MySqlCommand("INSERT INTO `BluetoothBeaconAnchorDevice`(`Id`, `Address`, `Server`, `Interval`, `Port`, `Name`, `Place`, `Description`,  `DepartmentID`, `DepartmentName`) VALUES (@Id, @Address, @Server, @Interval, @Port, @Name, @Place, @Description, @DepartmentID, @DepartmentName);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            // Address and Server are passed as given, null included, while the text fields below
            // swap null for an empty string.
            command.Parameters.Add("@Address", MySqlDbType.VarString).Value = RequestObj.Data.Address;
            command.Parameters.Add("@Server", MySqlDbType.VarString).Value = RequestObj.Data.Server;
            command.Parameters.Add("@Interval", MySqlDbType.Int32).Value = RequestObj.Data.Interval;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = RequestObj.Data.Port;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Data.Name==null?"":RequestObj.Data.Name;
            command.Parameters.Add("@Place", MySqlDbType.VarString).Value = RequestObj.Data.Place==null? "": RequestObj.Data.Place;
            command.Parameters.Add("@Description", MySqlDbType.VarString).Value = RequestObj.Data.Description==null?"": RequestObj.Data.Description;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.Data.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.Data.DepartmentName==null ? "": RequestObj.Data.DepartmentName;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // The new anchor starts in memory with status "未激活". The return value of Insert is not
            // used, so success here depends only on the INSERT having affected a row.
            SoftwareDataSource.SDBeaconAnchorDevice.Insert(new BeaconAnchorDeviceDataInfo()
            {
                Id = Id,
                Address = RequestObj.Data.Address,
                Server = RequestObj.Data.Server,
                Interval = RequestObj.Data.Interval,
                Port = RequestObj.Data.Port,
                Status = "未激活",
            },RequestObj.Data.DepartmentName,true);
            return true;
        }
    
        public bool BeaconAnchorDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The row is deleted outright. The in-memory entry is removed only after the row is
            // gone, and the result of that removal is ignored.
            MySqlCommand command = new MySqlCommand("DELETE FROM `BluetoothBeaconAnchorDevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            SoftwareDataSource.SDBeaconAnchorDevice.Remove(RequestObj.Id);
            return true;
        }
        public bool BeaconAnchorDeviceQuery(out List<BeaconAnchorDeviceDataInfo> BeaconAnchorDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            BeaconAnchorDeviceDataInfo = new List<BeaconAnchorDeviceDataInfo>();
            // Flag is not selected, so it is not filled from the table; the nine columns after Id
            // map by position to the fields set in the loop.
            string Sql = "SELECT A.`Id`, A.`Address`, A.`Server`, A.`Interval`, A.`Port`, A.`Name`, A.`Place`, A.`Description`,  A.`DepartmentID`, A.`DepartmentName` FROM `BluetoothBeaconAnchorDevice` A;";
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
                    // Interval, Port and DepartmentID go through Convert.ToInt32, which throws on
                    // a NULL cell and ends the whole listing with an exception.
                    BeaconAnchorDeviceDataInfo.Add(new BeaconAnchorDeviceDataInfo { Id = Convert.ToInt32(row[0]), Address = row[1].ToString(), Server = row[2].ToString(), Interval = Convert.ToInt32(row[3]), Port = Convert.ToInt32(row[4]),
                    Name=row[5].ToString(), Place=row[6].ToString(), Description=row[7].ToString(), DepartmentID=Convert.ToInt32(row[8]),DepartmentName = row[9].ToString() });
                }
            }
            return true;
        }
        /// <summary>
        /// Takes a PointingDeviceData request but writes the beacon anchor table; its Data must
        /// carry the Id of an existing row, or zero affected rows returns false.
        /// </summary>
        public bool BeaconAnchorDeviceChange(PointingDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("UPDATE `BluetoothBeaconAnchorDevice` SET `Address`=@Address,`Server`=@Server,`Interval`=@Interval,`Port`=@Port , `Name` = @Name, `Place` = @Place, `Description` = @Description,  `DepartmentID`=@DepartmentID, `DepartmentName` = @DepartmentName WHERE `Id`=@Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            command.Parameters.Add("@Address", MySqlDbType.VarString).Value = RequestObj.Data.Address;
            command.Parameters.Add("@Server", MySqlDbType.VarString).Value = RequestObj.Data.Server;
            command.Parameters.Add("@Interval", MySqlDbType.Int32).Value = RequestObj.Data.Interval;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = RequestObj.Data.Port;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Data.Name == null ? "" : RequestObj.Data.Name;
            command.Parameters.Add("@Place", MySqlDbType.VarString).Value = RequestObj.Data.Place == null ? "" : RequestObj.Data.Place;
            command.Parameters.Add("@Description", MySqlDbType.VarString).Value = RequestObj.Data.Description == null ? "" : RequestObj.Data.Description;
            command.Parameters.Add("@DepartmentID", MySqlDbType.Int32).Value = RequestObj.Data.DepartmentID;
            command.Parameters.Add("@DepartmentName", MySqlDbType.VarString).Value = RequestObj.Data.DepartmentName == null ? "" : RequestObj.Data.DepartmentName;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            // The Flag sent to memory comes from the request alone: exactly "1" gives "1", and
            // anything else, including null or empty, gives "0". The UPDATE itself leaves the Flag
            // column unchanged. The text returned by Change ends up in ErrMessage while the method
            // still returns true.
            ErrMessage = SDBeaconAnchorDevice.Change(new BeaconAnchorDeviceDataInfo()
            {
                Id = RequestObj.Data.Id,
                Address = RequestObj.Data.Address,
                Server = RequestObj.Data.Server,
                Interval = RequestObj.Data.Interval,
                Port = RequestObj.Data.Port,
                Flag=!string.IsNullOrEmpty(RequestObj.Data.Flag) && RequestObj.Data.Flag == "1"?"1":"0",
            }, RequestObj.Data.DepartmentName);
            return true;
        }
        /// <summary>
        /// Only the exact string "true" stores Flag 1, and anything else stores 0. The database
        /// write must succeed before SDBeaconAnchorDevice.ChangeState is called, and that call's
        /// result is returned.
        /// </summary>
        public bool BeaconAnchorDeviceState(int Id,string State)
        {
            MySqlCommand command = new MySqlCommand("UPDATE `BluetoothBeaconAnchorDevice` SET `Flag`=@Flag WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Flag", MySqlDbType.Int32).Value = State == "true" ? 1 : 0;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                        command.Parameters.ToArray()) <= 0)
            {
                return false;
            }

            return SDBeaconAnchorDevice.ChangeState(Id, State);
        }
    }
}
