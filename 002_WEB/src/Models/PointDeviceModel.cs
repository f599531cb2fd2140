/*
 * Keeps the positioning device table, pointingdevice, in step with requests through add, remove,
 * list, full update, and single-column updates of State and Location. Add and Change share
 * AddParameters, so the INSERT and UPDATE texts must name exactly the parameters it fills. Add
 * supplies a fresh id from UniqueGenerator, while Change uses the id inside the request. Every
 * write returns true only when at least one row was affected, and the list query maps rows by
 * column position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using Dapper;
using MySql.Data.MySqlClient;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class PointDeviceModel
    {
        /// <summary>
        /// 添加定位设备
        /// </summary>
        /// <param name="RequestObj">定位设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceAdd(PointingDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `pointingdevice`(`Id`, `CDkey`, `State`, `Name`, `Version`, `Area`, `AppendArea`, `Ip`, `Port`, `Location`, `CoordinateX`, `CoordinateY`, `CoordinateZ`, `Subdomain`, `Entrance`, `Export`, `RanDomDis`, `RefAnchor`, `RefAnchorLocation`, `TunnelLengthAnchor`) VALUES (@Id, @CDkey, @State, @Name, @Version, @Area, @AppendArea, @Ip, @Port, @Location, @CoordinateX, @CoordinateY, @CoordinateZ, @Subdomain, @Entrance, @Export, @RanDomDis, @RefAnchor, @RefAnchorLocation, @TunnelLengthAnchor);");
            // Any Id already on the request data is ignored on add, because the row gets a new one
            // from UniqueGenerator.
            AddParameters(command, UniqueGenerator.GenerateUniqueIntId(), RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                // On failure ErrMessage stays empty here and in Remove and Change; the false
                // return is the only signal.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除定位设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `pointingdevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // An Id that matches no row affects 0 rows and returns false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询定位设备
        /// </summary>
        /// <param name="PointingDeviceDataInfo">定位设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceQuery(out List<PointingDeviceDataInfo> PointingDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            PointingDeviceDataInfo = new List<PointingDeviceDataInfo>();
            // The column order of this SELECT is the contract for the ordinal reads below, from
            // index 0 Id through index 19 TunnelLengthAnchor. Adding or moving a column shifts
            // every later index.
            string Sql = "SELECT `Id`, `CDkey`, `State`, `Name`, `Version`, `Area`, `AppendArea`, `Ip`, `Port`, `Location`, `CoordinateX`, `CoordinateY`, `CoordinateZ`, `Subdomain`, `Entrance`, `Export`, `RanDomDis`, `RefAnchor`, `RefAnchorLocation`, `TunnelLengthAnchor` FROM `pointingdevice` ORDER BY `Id`;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // Entrance and Export are stored as 1 or 0, and Convert.ToBoolean turns any
                // nonzero number back into true. Port, RanDomDis, RefAnchor and TunnelLengthAnchor
                // are read as Int32 and the position values as Single. A NULL in any of these
                // columns makes its conversion throw.
                PointingDeviceDataInfo.Add(new PointingDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]), CDkey = row[1].ToString(), State = row[2].ToString(), Name = row[3].ToString(),
                    Version = row[4].ToString(), Area = row[5].ToString(), AppendArea = row[6].ToString(), Ip = row[7].ToString(),
                    Port = Convert.ToInt32(row[8]), Location = Convert.ToSingle(row[9]), CoordinateX = Convert.ToSingle(row[10]),
                    CoordinateY = Convert.ToSingle(row[11]), CoordinateZ = Convert.ToSingle(row[12]), Subdomain = row[13].ToString(),
                    Entrance = Convert.ToBoolean(row[14]), Export = Convert.ToBoolean(row[15]), RanDomDis = Convert.ToInt32(row[16]),
                    RefAnchor = Convert.ToInt32(row[17]), RefAnchorLocation = Convert.ToSingle(row[18]), TunnelLengthAnchor = Convert.ToInt32(row[19])
                });
            }
            return true;
        }

        /// <summary>
        /// 修改定位设备
        /// </summary>
        /// <param name="RequestObj">定位设备修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceChange(PointingDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Every column except Id is overwritten from the request, so fields the caller left
            // unset replace stored values with empty text or zero. Id only picks the row.
            MySqlCommand command = new MySqlCommand("UPDATE `pointingdevice` SET `CDkey` = @CDkey, `State` = @State, `Name` = @Name, `Version` = @Version, `Area` = @Area, `AppendArea` = @AppendArea, `Ip` = @Ip, `Port` = @Port, `Location` = @Location, `CoordinateX` = @CoordinateX, `CoordinateY` = @CoordinateY, `CoordinateZ` = @CoordinateZ, `Subdomain` = @Subdomain, `Entrance` = @Entrance, `Export` = @Export, `RanDomDis` = @RanDomDis, `RefAnchor` = @RefAnchor, `RefAnchorLocation` = @RefAnchorLocation, `TunnelLengthAnchor` = @TunnelLengthAnchor WHERE `Id` = @Id;");
            AddParameters(command, RequestObj.Data.Id, RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 改变设备状态
        /// </summary>
        /// <param name="Id">ID</param>
        /// <param name="State">状态</param>
        public bool PointDeviceState(int Id, string State)
        {
            // Writes only State, and a null State is stored as an empty string. There is no
            // ErrMessage: the bool is true when the Id matched a row.
            MySqlCommand command = new MySqlCommand("UPDATE `pointingdevice` SET `State` = @State WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@State", MySqlDbType.VarString).Value = State == null ? "" : State;
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) > 0;
        }

        /// <summary>
        /// 标定位置
        /// </summary>
        /// <param name="Id">ID</param>
        /// <param name="location">长宽</param>
        public bool SetPointDeviceLocation(int Id, float location)
        {
            // Writes only Location, leaving the coordinates and every other column as they are. It
            // returns false when no row has that Id.
            MySqlCommand command = new MySqlCommand("UPDATE `pointingdevice` SET `Location` = @Location WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = location;
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) > 0;
        }

        /// <summary>
        /// 添加和修改共用的参数；空文本存为""
        /// </summary>
        private static void AddParameters(MySqlCommand command, int Id, PointingDeviceDataInfo Data)
        {
            // The same @Id parameter is the new key in the INSERT and the row selector in the
            // UPDATE's WHERE.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@CDkey", MySqlDbType.VarString).Value = Data.CDkey == null ? "" : Data.CDkey;
            command.Parameters.Add("@State", MySqlDbType.VarString).Value = Data.State == null ? "" : Data.State;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Version", MySqlDbType.VarString).Value = Data.Version == null ? "" : Data.Version;
            command.Parameters.Add("@Area", MySqlDbType.VarString).Value = Data.Area == null ? "" : Data.Area;
            command.Parameters.Add("@AppendArea", MySqlDbType.VarString).Value = Data.AppendArea == null ? "" : Data.AppendArea;
            command.Parameters.Add("@Ip", MySqlDbType.VarString).Value = Data.Ip == null ? "" : Data.Ip;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = Data.Port;
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = Data.Location;
            command.Parameters.Add("@CoordinateX", MySqlDbType.Float).Value = Data.CoordinateX;
            command.Parameters.Add("@CoordinateY", MySqlDbType.Float).Value = Data.CoordinateY;
            command.Parameters.Add("@CoordinateZ", MySqlDbType.Float).Value = Data.CoordinateZ;
            command.Parameters.Add("@Subdomain", MySqlDbType.VarString).Value = Data.Subdomain == null ? "" : Data.Subdomain;
            // Booleans go to the database as 1 or 0, which PointDeviceQuery reads back with
            // Convert.ToBoolean.
            command.Parameters.Add("@Entrance", MySqlDbType.Int32).Value = Data.Entrance ? 1 : 0;
            command.Parameters.Add("@Export", MySqlDbType.Int32).Value = Data.Export ? 1 : 0;
            command.Parameters.Add("@RanDomDis", MySqlDbType.Int32).Value = Data.RanDomDis;
            command.Parameters.Add("@RefAnchor", MySqlDbType.Int32).Value = Data.RefAnchor;
            command.Parameters.Add("@RefAnchorLocation", MySqlDbType.Float).Value = Data.RefAnchorLocation;
            command.Parameters.Add("@TunnelLengthAnchor", MySqlDbType.Int32).Value = Data.TunnelLengthAnchor;
        }
    }
}
