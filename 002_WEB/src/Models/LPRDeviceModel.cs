/*
 * Creates, lists, updates and deletes plate-recognition device rows. Add binds a generated Id and
 * change binds the Id in the request's data, and both fill the remaining seven columns through
 * AddParameters. The query reads the eight columns back by position, so its SELECT list and the
 * indexes must change together.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Data-access operations for plate-recognition devices, table `lprdevice`.
    /// </summary>
    public class LPRDeviceModel
    {
        public bool LPRDeviceAdd(LPRDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `lprdevice`(`Id`, `Name`, `Ip`, `Port`, `Area`, `Subdomain`, `Location`, `Direction`) VALUES (@Id,@Name,@Ip,@Port,@Area,@Subdomain,@Location,@Direction);");
            // The Id comes from UniqueGenerator, so any Id in the request is ignored on add.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            AddParameters(command, RequestObj.Data);
            // Zero or fewer inserted rows return false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        public bool LPRDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `lprdevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero rows deleted, as for an unknown Id, gives the not-found message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "设备不存在!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The out list is always new, never null, so callers may iterate it directly.
        /// </summary>
        public bool LPRDeviceQuery(out List<LPRDeviceDataInfo> LPRDeviceDataInfo, out string ErrMessage)
        {
            LPRDeviceDataInfo = new List<LPRDeviceDataInfo>();
            ErrMessage = "";
            string Sql = "SELECT `Id`, `Name`, `Ip`, `Port`, `Area`, `Subdomain`, `Location`, `Direction` FROM `lprdevice`;";
            DataTable Result;
            // A failed read returns false and the list stays empty.
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // Indexes follow the SELECT list; a NULL in Id, Port or Location makes Convert throw,
            // while a NULL text column becomes an empty string.
            foreach (DataRow row in Result.Rows)
            {
                LPRDeviceDataInfo.Add(new LPRDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    Ip = row[2].ToString(),
                    Port = Convert.ToInt32(row[3]),
                    Area = row[4].ToString(),
                    Subdomain = row[5].ToString(),
                    Location = Convert.ToSingle(row[6]),
                    Direction = row[7].ToString()
                });
            }
            return true;
        }

        public bool LPRDeviceChange(LPRDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("UPDATE `lprdevice` SET `Name` = @Name, `Ip` = @Ip, `Port` = @Port, `Area` = @Area, `Subdomain` = @Subdomain, `Location` = @Location, `Direction` = @Direction WHERE `Id` = @Id;");
            // The row is found by the Id in the request's data.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            AddParameters(command, RequestObj.Data);
            // Zero rows changed is reported as a missing device.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "设备不存在!";
                return false;
            }
            return true;
        }

        private static void AddParameters(MySqlCommand command, LPRDeviceDataInfo Data)
        {
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Ip", MySqlDbType.VarString).Value = Data.Ip == null ? "" : Data.Ip;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = Data.Port;
            command.Parameters.Add("@Area", MySqlDbType.VarString).Value = Data.Area == null ? "" : Data.Area;
            command.Parameters.Add("@Subdomain", MySqlDbType.VarString).Value = Data.Subdomain == null ? "" : Data.Subdomain;
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = Data.Location;
            command.Parameters.Add("@Direction", MySqlDbType.VarString).Value = Data.Direction == null ? "" : Data.Direction;
        }

        /// <summary>
        /// Neither argument is read; it always returns true.
        /// </summary>
        public bool LPRDeviceState(int Id, string State)
        {
            return true;
        }

    }
}
