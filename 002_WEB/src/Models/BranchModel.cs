/*
 * Manages the branch table, whose rows the work and Personnel tables refer to through their Branch
 * text column. Renaming a branch therefore reads the old name first and rewrites the Branch column
 * in both tables. Deleting a branch can check both tables for members and move them to a
 * replacement name before the branch row is removed. Nothing here touches in-memory state; all
 * work goes through SQLHelper against the connection string in SystemConfig.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class BranchModel
    {
        public bool BranchAdd(BranchData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The Id comes from UniqueGenerator, and a null name is stored as an empty string. An
            // affected-row count of zero or less reports failure with ErrMessage left empty.
            MySqlCommand command = new MySqlCommand("INSERT INTO `branch`(`Id`, `Name`) VALUES (@Id,@Name);");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Data.Name == null ? "" : RequestObj.Data.Name;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Input "0" selects the path that inspects members. Any other Input, null included,
        /// deletes the branch row at once and leaves work and Personnel rows holding the old name.
        /// Description is the replacement branch name that members are moved to.
        /// </summary>
        public bool BranchRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            string Name;
            MySqlCommand command;
            if (RequestObj.Input == "0") {
                Name = "";
                command = new MySqlCommand("SELECT `Name` FROM `branch` WHERE `Id` = @Id;");
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
                // The old name is needed because work and Personnel rows store the branch's Name,
                // not its Id.
                string OldName = SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray()).ToString();
                //person
                command = new MySqlCommand("SELECT `Name` FROM `work` WHERE `Branch` = @Name;");
                command.Parameters.Add("@Name", MySqlDbType.VarString).Value = OldName;
                DataTable WorkResult;
                if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out WorkResult, command.Parameters.ToArray()))
                {
                    ErrMessage = $"数据库错误!";
                    return false;
                }
                //corps
                command = new MySqlCommand("SELECT `Name` FROM `Personnel` WHERE `Branch` = @Name;");
                command.Parameters.Add("@Name", MySqlDbType.VarString).Value = OldName;
                DataTable PersonnelResult;
                if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", command.CommandText, out PersonnelResult, command.Parameters.ToArray()))
                {
                    ErrMessage = $"数据库错误!";
                    return false;
                }
                // Members block deletion unless Description names a replacement. Example: branch
                // "A" has two work rows and Description is "B"; both rows are updated to Branch
                // "B", and then the branch row is deleted.
                if (WorkResult.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(RequestObj.Description))
                    {
                        ErrMessage = $"该分支仍存在人员信息，无法被删除";
                        return false;
                    }
                    command = new MySqlCommand("UPDATE `work` SET `Branch` = @Name WHERE `Branch` = @OldName;");
                    command.Parameters.Add("@OldName", MySqlDbType.VarString).Value = OldName;
                    command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Description;
                    if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                                    command.Parameters.ToArray()) <= 0)
                    {
                        ErrMessage = "更新失败";
                    }
                    else
                    {
                        Name = RequestObj.Description;
                    }
                }
                
                // Both checks test the same Description, so either both member sets move to it or
                // the method stops before running any update.
                if (PersonnelResult.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(RequestObj.Description))
                    {
                        ErrMessage = $"该分支仍存在人员信息，无法被删除";
                        return false;
                    }
                    command = new MySqlCommand("UPDATE `Personnel` SET `Branch` = @Name WHERE `Branch` = @OldName;");
                    command.Parameters.Add("@OldName", MySqlDbType.VarString).Value = OldName;
                    command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Description;
                    if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                                    command.Parameters.ToArray()) <= 0)
                    {
                        ErrMessage = "更新失败";
                    }
                    else
                    {
                        Name = RequestObj.Description;
                    }
                }
            }
            else
            {
                command = new MySqlCommand("SELECT `Name` FROM `branch` WHERE `Id` = @Id;");
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
                Name = SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray()).ToString();
            }


            // Both paths end with the same delete by Id; an Id with no row returns false, even
            // after members were moved.
            command = new MySqlCommand("DELETE FROM `branch` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;

            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }
            return true;

        }
        public bool BranchQuery(out List<BranchDataInfo> BranchDataInfo, out string ErrMessage)
        {
            ErrMessage = "";
            BranchDataInfo = new List<BranchDataInfo>();
            // SELECT * is read by position, so column 0 must be Id and column 1 Name; an empty
            // table returns true with an empty list.
            string Sql = "SELECT * FROM `branch`";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable($"{SystemConfig.Instance().DBCon}", Sql, out Result))
            {
                ErrMessage = $"数据库错误!";
                return false;
            }
            if (Result.Rows.Count > 0)
            {
                foreach (DataRow row in Result.Rows)
                {
                    BranchDataInfo.Add(new BranchDataInfo { Id = Convert.ToInt32(row[0]), Name = row[1].ToString() });
                }
            }
            return true;
        }
        public bool BranchChange(BranchData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The old name is fetched before the rename so the follow-up updates can still find
            // rows that carry it.
            MySqlCommand command = new MySqlCommand("SELECT `Name` FROM `branch` WHERE `Id` =@Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            string OldName = SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray()).ToString();

            command = new MySqlCommand("UPDATE `branch` SET `Name` = @Name WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Data.Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Data.Name == null ? "" : RequestObj.Data.Name;

            // If the branch row is not updated, the method stops before touching any members.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                return false;
            }

            // Neither follow-up update is checked: a branch with no members matches zero rows, and
            // the rename still reports success.
            command = new MySqlCommand("UPDATE `work` SET `Branch` = @Name WHERE `Branch` = @OldName;");
            command.Parameters.Add("@OldName", MySqlDbType.VarString).Value = OldName;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Data.Name == null ? "" : RequestObj.Data.Name;
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray());




            command = new MySqlCommand("UPDATE `Personnel` SET `Branch` = @Name WHERE `Branch` =@OldName;");
            command.Parameters.Add("@OldName", MySqlDbType.VarString).Value = OldName;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = RequestObj.Data.Name == null ? "" : RequestObj.Data.Name;
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray());
            return true;
        }
    }
}
