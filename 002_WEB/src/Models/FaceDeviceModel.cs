/*
 * Creates, lists, updates and deletes face-recognition terminal rows. An add first counts rows
 * with the same serial number and refuses the insert when one exists; otherwise it binds a
 * generated Id plus every other column through AddParameters, the same binder the change uses with
 * the request's Id. The query reads the nineteen columns back by position and turns the two stored
 * flags into booleans.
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
    /// Data-access operations for face-recognition devices, table `facedevice`. The terminals are
    /// looked up by serial number, so a serial number is registered once.
    /// </summary>
    public class FaceDeviceModel
    {
        public bool FaceDeviceAdd(FaceDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // A null serial number is compared as an empty string, the same value AddParameters
            // would store for it.
            MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM `facedevice` WHERE `SerialNumber` = @SerialNumber;");
            command.Parameters.Add("@SerialNumber", MySqlDbType.VarString).Value = RequestObj.Data.SerialNo == null ? "" : RequestObj.Data.SerialNo;
            // Any count above zero means the serial number is taken.
            if (Convert.ToInt32(SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray())) > 0)
            {
                ErrMessage = "设备序列号已存在!";
                return false;
            }
            // command is replaced, so the count's parameter does not carry over to the insert.
            command = new MySqlCommand("INSERT INTO `facedevice`(`Id`, `SerialNumber`, `IP`, `Port`, `Type`, `Name`, `CDkey`, `State`, `Version`, `Area`, `Direction`, `Location`, `CoordinateX`, `CoordinateY`, `CoordinateZ`, `Subdomain`, `Mode`, `RepeatEntrance`, `TimeSync`) " +
                "VALUES (@Id,@SerialNumber,@IP,@Port,@Type,@Name,@CDkey,@State,@Version,@Area,@Direction,@Location,@CoordinateX,@CoordinateY,@CoordinateZ,@Subdomain,@Mode,@RepeatEntrance,@TimeSync);");
            // The Id comes from UniqueGenerator, so any Id the request carries is ignored on add.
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

        public bool FaceDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `facedevice` WHERE `Id` = @Id;");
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
        /// The out list is always new, never null, so callers can enumerate it directly.
        /// </summary>
        public bool FaceDeviceQuery(out List<FaceDeviceDataInfo> FaceDeviceDataInfo, out string ErrMessage)
        {
            FaceDeviceDataInfo = new List<FaceDeviceDataInfo>();
            ErrMessage = "";
            string Sql = "SELECT `Id`, `SerialNumber`, `IP`, `Port`, `Type`, `Name`, `CDkey`, `State`, `Version`, `Area`, `Direction`, `Location`, `CoordinateX`, `CoordinateY`, `CoordinateZ`, `Subdomain`, `Mode`, `RepeatEntrance`, `TimeSync` FROM `facedevice`;";
            DataTable Result;
            // A failed read returns false with the list left empty.
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // Indexes 0 to 18 follow the SELECT list, so the two change together. Location and the
            // three coordinates are read as float, and the flags read true for any non-zero value,
            // so a stored 1 gives true and 0 gives false. A NULL in a numeric column makes Convert
            // throw, while NULL text becomes an empty string.
            foreach (DataRow row in Result.Rows)
            {
                FaceDeviceDataInfo.Add(new FaceDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    SerialNo = row[1].ToString(),
                    Ip = row[2].ToString(),
                    Port = Convert.ToInt32(row[3]),
                    Type = row[4].ToString(),
                    Name = row[5].ToString(),
                    CDkey = row[6].ToString(),
                    State = row[7].ToString(),
                    Version = row[8].ToString(),
                    Area = row[9].ToString(),
                    Direction = row[10].ToString(),
                    Location = Convert.ToSingle(row[11]),
                    CoordinateX = Convert.ToSingle(row[12]),
                    CoordinateY = Convert.ToSingle(row[13]),
                    CoordinateZ = Convert.ToSingle(row[14]),
                    Subdomain = row[15].ToString(),
                    Mode = row[16].ToString(),
                    RepeatEntrance = Convert.ToBoolean(row[17]),
                    TimeSync = Convert.ToBoolean(row[18])
                });
            }
            return true;
        }

        public bool FaceDeviceChange(FaceDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Every column, the serial number included, is overwritten from the request; the row
            // is found by its Id.
            MySqlCommand command = new MySqlCommand("UPDATE `facedevice` SET `SerialNumber` = @SerialNumber, `IP` = @IP, `Port` = @Port, `Type` = @Type, `Name` = @Name, `CDkey` = @CDkey, `State` = @State, `Version` = @Version, `Area` = @Area, `Direction` = @Direction, " +
                "`Location` = @Location, `CoordinateX` = @CoordinateX, `CoordinateY` = @CoordinateY, `CoordinateZ` = @CoordinateZ, `Subdomain` = @Subdomain, `Mode` = @Mode, `RepeatEntrance` = @RepeatEntrance, `TimeSync` = @TimeSync WHERE `Id` = @Id;");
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

        private static void AddParameters(MySqlCommand command, FaceDeviceDataInfo Data)
        {
            command.Parameters.Add("@SerialNumber", MySqlDbType.VarString).Value = Data.SerialNo == null ? "" : Data.SerialNo;
            command.Parameters.Add("@IP", MySqlDbType.VarString).Value = Data.Ip == null ? "" : Data.Ip;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = Data.Port;
            command.Parameters.Add("@Type", MySqlDbType.VarString).Value = Data.Type == null ? "" : Data.Type;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@CDkey", MySqlDbType.VarString).Value = Data.CDkey == null ? "" : Data.CDkey;
            command.Parameters.Add("@State", MySqlDbType.VarString).Value = Data.State == null ? "" : Data.State;
            command.Parameters.Add("@Version", MySqlDbType.VarString).Value = Data.Version == null ? "" : Data.Version;
            command.Parameters.Add("@Area", MySqlDbType.VarString).Value = Data.Area == null ? "" : Data.Area;
            command.Parameters.Add("@Direction", MySqlDbType.VarString).Value = Data.Direction == null ? "" : Data.Direction;
            // Location and the coordinates are bound as single-precision floats.
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = Data.Location;
            command.Parameters.Add("@CoordinateX", MySqlDbType.Float).Value = Data.CoordinateX;
            command.Parameters.Add("@CoordinateY", MySqlDbType.Float).Value = Data.CoordinateY;
            command.Parameters.Add("@CoordinateZ", MySqlDbType.Float).Value = Data.CoordinateZ;
            command.Parameters.Add("@Subdomain", MySqlDbType.VarString).Value = Data.Subdomain == null ? "" : Data.Subdomain;
            command.Parameters.Add("@Mode", MySqlDbType.VarString).Value = Data.Mode == null ? "" : Data.Mode;
            command.Parameters.Add("@RepeatEntrance", MySqlDbType.Int32).Value = Data.RepeatEntrance ? 1 : 0;
            command.Parameters.Add("@TimeSync", MySqlDbType.Int32).Value = Data.TimeSync ? 1 : 0;
        }

        /// <summary>
        /// Neither argument is read; it always returns true.
        /// </summary>
        public bool FaceDeviceState(int Id, string State)
        {
            return true;
        }
    }
}
