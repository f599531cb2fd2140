/*
 * Maintains the stepdevice table through add, remove, list, full update and a State-only update.
 * Add and StepDeviceChange share AddParameters, Add with an id from UniqueGenerator and Change
 * with the request's id. Both statement texts must therefore use the parameter names it fills. The
 * list is ordered by Id and read by column position, and each write reports success only when a
 * row was affected.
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
    public class StepDeviceModel
    {
        /// <summary>
        /// 添加位设备
        /// </summary>
        /// <param name="RequestObj">位设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceAdd(StepDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `stepdevice`(`Id`, `CDkey`, `Name`, `State`, `Area`, `Location`, `Ip`, `Port`, `Version`) VALUES (@Id, @CDkey, @Name, @State, @Area, @Location, @Ip, @Port, @Version);");
            // Any Id on the request data is replaced by the generated one, and a false return
            // carries no ErrMessage.
            AddParameters(command, UniqueGenerator.GenerateUniqueIntId(), RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除位定设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `stepdevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // An Id that matches no device affects 0 rows and returns false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询位定设备
        /// </summary>
        /// <param name="StepDeviceDataInfo">位定设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceQuery(out List<StepDeviceDataInfo> StepDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            StepDeviceDataInfo = new List<StepDeviceDataInfo>();
            string Sql = "SELECT `Id`, `CDkey`, `Name`, `State`, `Area`, `Location`, `Ip`, `Port`, `Version` FROM `stepdevice` ORDER BY `Id`;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // Indexes follow the SELECT: 0 Id, 1 CDkey, 2 Name, 3 State, 4 Area, 5 Location, 6
                // Ip, 7 Port, 8 Version. Location and Port must be non-NULL or their conversions
                // throw, while NULL text columns become empty strings.
                StepDeviceDataInfo.Add(new StepDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]), CDkey = row[1].ToString(), Name = row[2].ToString(), State = row[3].ToString(),
                    Area = row[4].ToString(), Location = Convert.ToSingle(row[5]), Ip = row[6].ToString(), Port = Convert.ToInt32(row[7]),
                    Version = row[8].ToString()
                });
            }
            return true;
        }

        /// <summary>
        /// 修改位定设备
        /// </summary>
        /// <param name="RequestObj">位定设备修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceChange(StepDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // All eight data columns are replaced from the request, so an unset field overwrites
            // the stored value with empty text or zero.
            MySqlCommand command = new MySqlCommand("UPDATE `stepdevice` SET `CDkey` = @CDkey, `Name` = @Name, `State` = @State, `Area` = @Area, `Location` = @Location, `Ip` = @Ip, `Port` = @Port, `Version` = @Version WHERE `Id` = @Id;");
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
        public bool StepDeviceState(int Id, string State)
        {
            // Touches only State, storing null as empty text. The result is true only when the Id
            // matched a row.
            MySqlCommand command = new MySqlCommand("UPDATE `stepdevice` SET `State` = @State WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@State", MySqlDbType.VarString).Value = State == null ? "" : State;
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) > 0;
        }

        /// <summary>
        /// 添加和修改共用的参数；空文本存为""
        /// </summary>
        private static void AddParameters(MySqlCommand command, int Id, StepDeviceDataInfo Data)
        {
            // VirtualStepDeviceModel has its own AddParameters for this same data type, and it
            // fills only Name, State, Area and Location.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@CDkey", MySqlDbType.VarString).Value = Data.CDkey == null ? "" : Data.CDkey;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@State", MySqlDbType.VarString).Value = Data.State == null ? "" : Data.State;
            command.Parameters.Add("@Area", MySqlDbType.VarString).Value = Data.Area == null ? "" : Data.Area;
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = Data.Location;
            command.Parameters.Add("@Ip", MySqlDbType.VarString).Value = Data.Ip == null ? "" : Data.Ip;
            command.Parameters.Add("@Port", MySqlDbType.Int32).Value = Data.Port;
            command.Parameters.Add("@Version", MySqlDbType.VarString).Value = Data.Version == null ? "" : Data.Version;
        }
    }
}
