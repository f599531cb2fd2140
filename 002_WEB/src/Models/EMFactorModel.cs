/*
 * Creates, lists, updates and deletes factor rows. Add and change bind the shared columns through
 * AddParameters and differ only in the Id: a generated one on insert, the request's uuid on
 * update. The query optionally filters by Ip and maps each row by position, keeping a NULL Length
 * as null.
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
    /// Data-access operations for environment factors, table `emfactor`; a factor belongs to the
    /// device whose IPAddress it carries in Ip.
    /// </summary>
    public class EMFactorModel
    {
        public bool EMFactorAdd(EMFactorData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("INSERT INTO `emfactor`(`Id`, `Ip`, `Name`, `Address`, `Length`, `Color`) VALUES (@Id,@Ip,@Name,@Address,@Length,@Color);");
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

        public bool EMFactorRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `emfactor` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero rows deleted, as for an unknown Id, gives the not-found message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "因子不存在!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists the factors of the device at Ip; a null or empty Ip lists every factor.
        /// </summary>
        public bool EMFactorQuery(string Ip, out List<EMFactorDataInfo> EMFactorDataInfo, out string ErrMessage)
        {
            EMFactorDataInfo = new List<EMFactorDataInfo>();
            ErrMessage = "";
            // With a non-empty Ip the text ends in WHERE `Ip` = @Ip; otherwise it ends at the
            // table name and every factor is listed.
            MySqlCommand command = new MySqlCommand("SELECT `Id`, `Ip`, `Name`, `Address`, `Length`, `Color` FROM `emfactor`" + (string.IsNullOrEmpty(Ip) ? ";" : " WHERE `Ip` = @Ip;"));
            // Bound in both cases; without the WHERE clause the statement simply does not refer to
            // it.
            command.Parameters.Add("@Ip", MySqlDbType.VarString).Value = Ip;
            DataTable Result;
            // A failed read returns false and leaves the list empty.
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out Result, command.Parameters.ToArray()))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            // Indexes follow the SELECT list. The row Id goes into uuid, which EMFactorChange uses
            // as the key, and a NULL Length becomes null instead of reaching Convert.
            foreach (DataRow row in Result.Rows)
            {
                EMFactorDataInfo.Add(new EMFactorDataInfo
                {
                    uuid = Convert.ToInt32(row[0]),
                    Ip = row[1].ToString(),
                    Name = row[2].ToString(),
                    Address = Convert.ToInt32(row[3]),
                    Length = row[4] == DBNull.Value ? (int?)null : Convert.ToInt32(row[4]),
                    Color = row[5].ToString()
                });
            }
            return true;
        }

        public bool EMFactorChange(EMFactorData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("UPDATE `emfactor` SET `Ip` = @Ip, `Name` = @Name, `Address` = @Address, `Length` = @Length, `Color` = @Color WHERE `Id` = @Id;");
            // The factor's row Id travels in uuid, matching what EMFactorQuery fills.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.uuid;
            AddParameters(command, RequestObj.Data);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "因子不存在!";
                return false;
            }
            return true;
        }

        private static void AddParameters(MySqlCommand command, EMFactorDataInfo Data)
        {
            command.Parameters.Add("@Ip", MySqlDbType.VarString).Value = Data.Ip == null ? "" : Data.Ip;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Address", MySqlDbType.Int32).Value = Data.Address;
            command.Parameters.Add("@Length", MySqlDbType.Int32).Value = Data.Length;
            command.Parameters.Add("@Color", MySqlDbType.VarString).Value = Data.Color == null ? "" : Data.Color;
        }
    }
}
