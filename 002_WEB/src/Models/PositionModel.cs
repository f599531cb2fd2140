/*
 * Maintains the position table through add, remove, list and full update, each a single
 * parameterized statement. Add and Change share AddParameters: Add takes a new id from
 * UniqueGenerator and Change takes the id in the request. Each write reports success only when a
 * row was affected. Query returns every position ordered by Id, with fields read by column
 * position.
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
    public class PositionModel
    {
        /// <summary>
        /// 添加位置
        /// </summary>
        /// <param name="RequestObj">位置对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionAdd(PositionData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `position`(`Id`, `Name`, `SuperiorBranch`, `TimeOut`, `Icon`) VALUES (@Id, @Name, @SuperiorBranch, @TimeOut, @Icon);");
            // Any Id on the request data is replaced by the generated one. A false return leaves
            // ErrMessage empty.
            AddParameters(command, UniqueGenerator.GenerateUniqueIntId(), RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除位置
        /// </summary>
        /// <param name="RequestObj">位置删除对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `position` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero affected rows, as for an Id that matches no position, returns false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询位置
        /// </summary>
        /// <param name="PositionDataInfo">位置查询结果对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionQuery(out List<PositionDataInfo> PositionDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            PositionDataInfo = new List<PositionDataInfo>();
            string Sql = "SELECT `Id`, `Name`, `SuperiorBranch`, `TimeOut`, `Icon` FROM `position` ORDER BY `Id`;";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // Indexes follow the SELECT above: 0 Id, 1 Name, 2 SuperiorBranch, 3 TimeOut, 4
                // Icon. TimeOut must be a non-NULL integer, or Convert.ToInt32 throws.
                PositionDataInfo.Add(new PositionDataInfo { Id = Convert.ToInt32(row[0]), Name = row[1].ToString(), SuperiorBranch = row[2].ToString(), TimeOut = Convert.ToInt32(row[3]), Icon = row[4].ToString() });
            }
            return true;
        }

        /// <summary>
        /// 修改位置
        /// </summary>
        /// <param name="RequestObj">位置修改参数</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionChange(PositionData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Name, SuperiorBranch, TimeOut and Icon are all overwritten, with null text stored as
            // empty strings; Id only chooses the row.
            MySqlCommand command = new MySqlCommand("UPDATE `position` SET `Name` = @Name, `SuperiorBranch` = @SuperiorBranch, `TimeOut` = @TimeOut, `Icon` = @Icon WHERE `Id` = @Id;");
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
        private static void AddParameters(MySqlCommand command, int Id, PositionDataInfo Data)
        {
            // @Id serves as the new key when inserting and as the WHERE value when updating.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@SuperiorBranch", MySqlDbType.VarString).Value = Data.SuperiorBranch == null ? "" : Data.SuperiorBranch;
            command.Parameters.Add("@TimeOut", MySqlDbType.Int32).Value = Data.TimeOut;
            command.Parameters.Add("@Icon", MySqlDbType.VarString).Value = Data.Icon == null ? "" : Data.Icon;
        }
    }
}
