/*
 * Adds, lists, changes and deletes whitelisted plates. An add counts existing rows with the plate
 * and refuses a duplicate before inserting with a generated Id; a change rewrites plate and name
 * by Id through the same AddParameters. The query returns every row as Id, plate and name.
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
    /// Vehicle whitelist operations, table `lprwhitelist`. CarStatistics keys the list by plate,
    /// so a plate is listed once.
    /// </summary>
    public class LPRWhiteListModel
    {
        public bool LPRWhiteListAdd(LPRWhiteListData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM `lprwhitelist` WHERE `PlateNumber` = @PlateNumber;");
            // A null plate is compared as an empty string, the value AddParameters stores for it.
            command.Parameters.Add("@PlateNumber", MySqlDbType.VarString).Value = RequestObj.Data.PlateNumber == null ? "" : RequestObj.Data.PlateNumber;
            // Any count above zero means the plate is already listed.
            if (Convert.ToInt32(SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray())) > 0)
            {
                ErrMessage = "车牌已存在!";
                return false;
            }
            // A new command, so the count's parameter is not reused.
            command = new MySqlCommand("INSERT INTO `lprwhitelist`(`Id`, `PlateNumber`, `Name`) VALUES (@Id,@PlateNumber,@Name);");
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

        public bool LPRWhiteListRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `lprwhitelist` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero rows deleted gives the not-found message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "车辆不存在!";
                return false;
            }
            return true;
        }
        public bool LPRWhiteListQuery(out List<LPRWhiteListDataInfo> LPRWhiteListDataInfo, out string ErrMessage)
        {
            LPRWhiteListDataInfo = new List<LPRWhiteListDataInfo>();
            ErrMessage = "";
            string Sql = "SELECT `Id`, `PlateNumber`, `Name` FROM `lprwhitelist`;";
            DataTable Result;
            // A failed read returns false with an empty list; an empty table returns true with an
            // empty list.
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                LPRWhiteListDataInfo.Add(new LPRWhiteListDataInfo { Id = Convert.ToInt32(row[0]), PlateNumber = row[1].ToString(), Name = row[2].ToString() });
            }
            return true;
        }

        public bool LPRWhiteListChange(LPRWhiteListData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // Plate and name are both rewritten; the row is found by the request's Id.
            MySqlCommand command = new MySqlCommand("UPDATE `lprwhitelist` SET `PlateNumber` = @PlateNumber, `Name` = @Name WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            AddParameters(command, RequestObj.Data);
            // Zero rows changed is reported as a missing vehicle.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "车辆不存在!";
                return false;
            }
            return true;
        }

        private static void AddParameters(MySqlCommand command, LPRWhiteListDataInfo Data)
        {
            command.Parameters.Add("@PlateNumber", MySqlDbType.VarString).Value = Data.PlateNumber == null ? "" : Data.PlateNumber;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
        }
    }
}
