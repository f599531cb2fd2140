/*
 * Creates, lists, updates and deletes environment monitoring device rows. Add and change share
 * AddParameters, which binds every column but Id: the add binds a fresh Id from UniqueGenerator,
 * and the change binds the Id carried in the request so the WHERE finds the row. The query reads
 * the columns back by position into EMDeviceDataInfo objects.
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
    /// Data-access operations for environment monitoring devices, table `emdevice`.
    /// </summary>
    public class EMDeviceModel
    {
        public bool EMDeviceAdd(EMDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `emdevice`(`Id`, `Name`, `Type`, `IPAddress`, `PortNumber`, `SlaveAddress`, `Address`, `Period`, `Subdomain`) VALUES (@Id,@Name,@Type,@IPAddress,@PortNumber,@SlaveAddress,@Address,@Period,@Subdomain);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            AddParameters(command, RequestObj.Data);
            // An affected-row count of zero or less returns false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        public bool EMDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `emdevice` WHERE `Id` = @Id;");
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
        /// The out list is always new, never null, so callers may enumerate it directly.
        /// </summary>
        public bool EMDeviceQuery(out List<EMDeviceDataInfo> EMDeviceDataInfo, out string ErrMessage)
        {
            EMDeviceDataInfo = new List<EMDeviceDataInfo>();
            ErrMessage = "";
            string Sql = "SELECT `Id`, `Name`, `Type`, `IPAddress`, `PortNumber`, `SlaveAddress`, `Address`, `Period`, `Subdomain` FROM `emdevice`;";
            DataTable Result;
            // A failed read returns false with the database error and the list left empty.
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // The indexes follow the SELECT list above, so the two change together. A NULL in a
            // numeric column makes Convert throw while a NULL text column becomes an empty string,
            // and a SlaveAddress above 255 makes Convert.ToByte throw an OverflowException.
            foreach (DataRow row in Result.Rows)
            {
                EMDeviceDataInfo.Add(new EMDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    Type = Convert.ToInt32(row[2]),
                    IPAddress = row[3].ToString(),
                    PortNumber = Convert.ToInt32(row[4]),
                    SlaveAddress = Convert.ToByte(row[5]),
                    Address = Convert.ToInt32(row[6]),
                    Period = Convert.ToSingle(row[7]),
                    Subdomain = row[8].ToString()
                });
            }
            return true;
        }

        public bool EMDeviceChange(EMDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("UPDATE `emdevice` SET `Name` = @Name, `Type` = @Type, `IPAddress` = @IPAddress, `PortNumber` = @PortNumber, `SlaveAddress` = @SlaveAddress, `Address` = @Address, `Period` = @Period, `Subdomain` = @Subdomain WHERE `Id` = @Id;");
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

        private static void AddParameters(MySqlCommand command, EMDeviceDataInfo Data)
        {
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Type", MySqlDbType.Int32).Value = Data.Type;
            command.Parameters.Add("@IPAddress", MySqlDbType.VarString).Value = Data.IPAddress == null ? "" : Data.IPAddress;
            command.Parameters.Add("@PortNumber", MySqlDbType.Int32).Value = Data.PortNumber;
            // SlaveAddress is bound as an unsigned byte, 0 to 255.
            command.Parameters.Add("@SlaveAddress", MySqlDbType.UByte).Value = Data.SlaveAddress;
            command.Parameters.Add("@Address", MySqlDbType.Int32).Value = Data.Address;
            command.Parameters.Add("@Period", MySqlDbType.Float).Value = Data.Period;
            command.Parameters.Add("@Subdomain", MySqlDbType.VarString).Value = Data.Subdomain == null ? "" : Data.Subdomain;
        }

        /// <summary>
        /// Neither argument is read; it always returns true.
        /// </summary>
        public bool EMDeviceState(int Id, string State)
        {
            return true;
        }
    }
}
