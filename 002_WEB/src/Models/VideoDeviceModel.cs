/*
 * Persists video devices with their network address, login, platform and stream URLs. Add writes
 * fourteen columns with a new id from UniqueGenerator, stores every null text as an empty string,
 * and reports success only when a row is inserted. Remove deletes by id. Query returns all rows
 * without an ordering clause, mapped by column position into VideoDeviceDataInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove and query operations for video devices, table `videodevice`. There
    /// is no change operation here.
    /// </summary>
    public class VideoDeviceModel
    {
        /// <summary>
        /// 添加视频设备
        /// </summary>
        /// <param name="RequestObj">视频设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VideoDeviceAdd(VideoDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Only RequestObj.Data is read, and its Id is ignored in favour of the generated one.
            VideoDeviceDataInfo Data = RequestObj.Data;
            MySqlCommand command = new MySqlCommand("INSERT INTO `videodevice`(`Id`, `DeviceId`, `ChannelId`, `Name`, `Area`, `Location`, `Ip`, `Port`, `Version`, `Account`, `Password`, `Platform`, `RtspUrl`, `VideoUrl`) " +
                "VALUES (@Id,@DeviceId,@ChannelId,@Name,@Area,@Location,@Ip,@Port,@Version,@Account,@Password,@Platform,@RtspUrl,@VideoUrl);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            command.Parameters.Add("@DeviceId", MySqlDbType.VarString).Value = Data.DeviceId == null ? "" : Data.DeviceId;
            command.Parameters.Add("@ChannelId", MySqlDbType.VarString).Value = Data.ChannelId == null ? "" : Data.ChannelId;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Area", MySqlDbType.VarString).Value = Data.Area == null ? "" : Data.Area;
            // Location and Port are written without a null check. The text fields fall back to
            // empty strings.
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = Data.Location;
            command.Parameters.Add("@Ip", MySqlDbType.VarString).Value = Data.Ip == null ? "" : Data.Ip;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = Data.Port;
            command.Parameters.Add("@Version", MySqlDbType.VarString).Value = Data.Version == null ? "" : Data.Version;
            command.Parameters.Add("@Account", MySqlDbType.VarString).Value = Data.Account == null ? "" : Data.Account;
            command.Parameters.Add("@Password", MySqlDbType.VarString).Value = Data.Password == null ? "" : Data.Password;
            command.Parameters.Add("@Platform", MySqlDbType.VarString).Value = Data.Platform == null ? "" : Data.Platform;
            command.Parameters.Add("@RtspUrl", MySqlDbType.VarString).Value = Data.RtspUrl == null ? "" : Data.RtspUrl;
            command.Parameters.Add("@VideoUrl", MySqlDbType.VarString).Value = Data.VideoUrl == null ? "" : Data.VideoUrl;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                // On failure ErrMessage stays empty here, while Remove sets a device-not-found
                // message.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除视频设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool VideoDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `videodevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // An Id that matches no device affects 0 rows, returns false and sets 设备不存在!.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "设备不存在!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询视频设备
        /// </summary>
        /// <param name="VideoDeviceDataInfo">视频设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VideoDeviceQuery(out List<VideoDeviceDataInfo> VideoDeviceDataInfo, out string ErrMessage)
        {
            VideoDeviceDataInfo = new List<VideoDeviceDataInfo>();
            ErrMessage = "";
            // There is no ORDER BY, so row order is whatever the database returns. The column
            // order here fixes the indexes 0 to 13 used below.
            string Sql = "SELECT `Id`, `DeviceId`, `ChannelId`, `Name`, `Area`, `Location`, `Ip`, `Port`, `Version`, `Account`, `Password`, `Platform`, `RtspUrl`, `VideoUrl` FROM `videodevice`;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // NULL text columns become empty strings through DBNull's ToString, but a NULL Id,
                // Location or Port makes its conversion throw.
                VideoDeviceDataInfo.Add(new VideoDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    DeviceId = row[1].ToString(),
                    ChannelId = row[2].ToString(),
                    Name = row[3].ToString(),
                    Area = row[4].ToString(),
                    Location = Convert.ToSingle(row[5]),
                    Ip = row[6].ToString(),
                    Port = Convert.ToInt32(row[7]),
                    Version = row[8].ToString(),
                    Account = row[9].ToString(),
                    Password = row[10].ToString(),
                    Platform = row[11].ToString(),
                    RtspUrl = row[12].ToString(),
                    VideoUrl = row[13].ToString()
                });
            }
            return true;
        }
    }
}
