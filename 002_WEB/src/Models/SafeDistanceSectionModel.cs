/*
 * Stores safe-distance sections in the safedistancesection table, grouped by BaseId. Each section
 * has start and end card ids and locations, a warning distance, two names, a section distance and
 * a SurroundingRock text. Add and SafeDistanceChange fill the same eleven parameters through
 * AddParameters, Add with a new id from UniqueGenerator and Change with the id in the request.
 * Query returns only the sections of one BaseId, ordered by Id. Each write succeeds only when a
 * row is affected.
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
    public class SafeDistanceSectionModel
    {
        /// <summary>
        /// 添加安全距离区段
        /// </summary>
        /// <param name="RequestObj">安全距离区段添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceSectionAdd(SafeDistanceSectionData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `safedistancesection`(`Id`, `BaseId`, `SectionStartCardId`, `SectionEndCardId`, `SectionStartLocation`, `SectionEndLocation`, `SectionWarnDistance`, `SectionName`, `SectionEndName`, `SectionDistance`, `SurroundingRock`) VALUES (@Id, @BaseId, @SectionStartCardId, @SectionEndCardId, @SectionStartLocation, @SectionEndLocation, @SectionWarnDistance, @SectionName, @SectionEndName, @SectionDistance, @SurroundingRock);");
            // The request's BaseId is written as given, and the Id on the request data is not used
            // on add.
            AddParameters(command, UniqueGenerator.GenerateUniqueIntId(), RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除安全距离区段
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceSectionRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `safedistancesection` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Removes one section by Id; 0 affected rows returns false with ErrMessage still
            // empty.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询安全距离区段
        /// </summary>
        /// <param name="SafeDistanceSectionDataInfo">安全距离区段查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceSectionQuery(int BaseId, out List<SafeDistanceSectionDataInfo> SafeDistanceSectionDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            SafeDistanceSectionDataInfo = new List<SafeDistanceSectionDataInfo>();
            // Because of the BaseId filter, a BaseId with no sections yields an empty list and a
            // true result.
            MySqlCommand command = new MySqlCommand("SELECT `Id`, `BaseId`, `SectionStartCardId`, `SectionEndCardId`, `SectionStartLocation`, `SectionEndLocation`, `SectionWarnDistance`, `SectionName`, `SectionEndName`, `SectionDistance`, `SurroundingRock` FROM `safedistancesection` WHERE `BaseId` = @BaseId ORDER BY `Id`;");
            command.Parameters.Add("@BaseId", MySqlDbType.Int32).Value = BaseId;
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // Ordinal reads follow the SELECT column order: 0 Id, 1 BaseId, 2 and 3 the start
                // and end card ids, 4 and 5 their locations, 6 SectionWarnDistance, 7 and 8 the
                // names, 9 SectionDistance, 10 SurroundingRock. Numeric columns must be non-NULL
                // or their conversions throw.
                SafeDistanceSectionDataInfo.Add(new SafeDistanceSectionDataInfo
                {
                    Id = Convert.ToInt32(row[0]), BaseId = Convert.ToInt32(row[1]), SectionStartCardId = Convert.ToInt32(row[2]),
                    SectionEndCardId = Convert.ToInt32(row[3]), SectionStartLocation = Convert.ToSingle(row[4]),
                    SectionEndLocation = Convert.ToSingle(row[5]), SectionWarnDistance = Convert.ToSingle(row[6]),
                    SectionName = row[7].ToString(), SectionEndName = row[8].ToString(), SectionDistance = Convert.ToSingle(row[9]),
                    SurroundingRock = row[10].ToString()
                });
            }
            return true;
        }

        /// <summary>
        /// 修改安全距离区段
        /// </summary>
        /// <param name="RequestObj">安全距离区段修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceChange(SafeDistanceSectionData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // BaseId is in the SET list, so a change can move a section to another BaseId. Every
            // listed column is replaced, with null text stored as empty strings.
            MySqlCommand command = new MySqlCommand("UPDATE `safedistancesection` SET `BaseId` = @BaseId, `SectionStartCardId` = @SectionStartCardId, `SectionEndCardId` = @SectionEndCardId, `SectionStartLocation` = @SectionStartLocation, `SectionEndLocation` = @SectionEndLocation, `SectionWarnDistance` = @SectionWarnDistance, `SectionName` = @SectionName, `SectionEndName` = @SectionEndName, `SectionDistance` = @SectionDistance, `SurroundingRock` = @SurroundingRock WHERE `Id` = @Id;");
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
        private static void AddParameters(MySqlCommand command, int Id, SafeDistanceSectionDataInfo Data)
        {
            // @Id is the new key in the INSERT and the row selector in the UPDATE.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            command.Parameters.Add("@BaseId", MySqlDbType.Int32).Value = Data.BaseId;
            command.Parameters.Add("@SectionStartCardId", MySqlDbType.Int32).Value = Data.SectionStartCardId;
            command.Parameters.Add("@SectionEndCardId", MySqlDbType.Int32).Value = Data.SectionEndCardId;
            // Locations and distances are sent as MySQL FLOAT parameters and read back in the
            // query with Convert.ToSingle.
            command.Parameters.Add("@SectionStartLocation", MySqlDbType.Float).Value = Data.SectionStartLocation;
            command.Parameters.Add("@SectionEndLocation", MySqlDbType.Float).Value = Data.SectionEndLocation;
            command.Parameters.Add("@SectionWarnDistance", MySqlDbType.Float).Value = Data.SectionWarnDistance;
            command.Parameters.Add("@SectionName", MySqlDbType.VarString).Value = Data.SectionName == null ? "" : Data.SectionName;
            command.Parameters.Add("@SectionEndName", MySqlDbType.VarString).Value = Data.SectionEndName == null ? "" : Data.SectionEndName;
            command.Parameters.Add("@SectionDistance", MySqlDbType.Float).Value = Data.SectionDistance;
            command.Parameters.Add("@SurroundingRock", MySqlDbType.VarString).Value = Data.SurroundingRock == null ? "" : Data.SurroundingRock;
        }
    }
}
