/*
 * Maintains the virtualstepdevice table. Add and Change accept requests whose data is a
 * StepDeviceDataInfo and write only Name, State, Area and Location. Add uses a new id from
 * UniqueGenerator, and Change is keyed on the request's id. Query reads those columns plus
 * CoordinateX, CoordinateY, CoordinateZ and Subdomain into VirtualStepDeviceDataInfo. Each write
 * succeeds only when a row is affected, and a failed write leaves ErrMessage empty.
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
    public class VirtualStepDeviceModel
    {
        /// <summary>
        /// 添加虚拟步位设备
        /// </summary>
        /// <param name="RequestObj">虚拟步位设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceAdd(VirtualStepDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The request carries StepDeviceDataInfo: coordinates and Subdomain keep the table's defaults.
            MySqlCommand command = new MySqlCommand("INSERT INTO `virtualstepdevice`(`Id`, `Name`, `State`, `Area`, `Location`) VALUES (@Id, @Name, @State, @Area, @Location);");
            AddParameters(command, UniqueGenerator.GenerateUniqueIntId(), RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除虚拟步位设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `virtualstepdevice` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero affected rows, as for an unknown Id, returns false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询虚拟步位设备
        /// </summary>
        /// <param name="VirtualStepDeviceDataInfo">虚拟步位设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceQuery(out List<VirtualStepDeviceDataInfo> VirtualStepDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            VirtualStepDeviceDataInfo = new List<VirtualStepDeviceDataInfo>();
            // Indexes below follow this column order, from 0 Id to 8 Subdomain.
            string Sql = "SELECT `Id`, `Name`, `State`, `Area`, `Location`, `CoordinateX`, `CoordinateY`, `CoordinateZ`, `Subdomain` FROM `virtualstepdevice` ORDER BY `Id`;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // The coordinates must be non-NULL numbers or Convert.ToSingle throws; a NULL
                // Subdomain becomes an empty string.
                VirtualStepDeviceDataInfo.Add(new VirtualStepDeviceDataInfo
                {
                    Id = Convert.ToInt32(row[0]), Name = row[1].ToString(), State = row[2].ToString(), Area = row[3].ToString(),
                    Location = Convert.ToSingle(row[4]), CoordinateX = Convert.ToSingle(row[5]), CoordinateY = Convert.ToSingle(row[6]),
                    CoordinateZ = Convert.ToSingle(row[7]), Subdomain = row[8].ToString()
                });
            }
            return true;
        }

        /// <summary>
        /// 修改虚拟步位设备
        /// </summary>
        /// <param name="RequestObj">虚拟步位设备修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceChange(VirtualStepDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Coordinates and Subdomain are not in the SET list, so a change leaves them as
            // stored.
            MySqlCommand command = new MySqlCommand("UPDATE `virtualstepdevice` SET `Name` = @Name, `State` = @State, `Area` = @Area, `Location` = @Location WHERE `Id` = @Id;");
            AddParameters(command, RequestObj.Data.Id, RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加和修改共用的参数；空文本存为""
        /// </summary>
        private static void AddParameters(MySqlCommand command, int Id, StepDeviceDataInfo Data)
        {
            // StepDeviceDataInfo also carries CDkey, Ip, Port and Version, but none of them are
            // written to this table.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@State", MySqlDbType.VarString).Value = Data.State == null ? "" : Data.State;
            command.Parameters.Add("@Area", MySqlDbType.VarString).Value = Data.Area == null ? "" : Data.Area;
            command.Parameters.Add("@Location", MySqlDbType.Float).Value = Data.Location;
        }
    }
}
