/*
 * Manages user accounts and their permission flags in the userroles table, keyed by UserName.
 * Adding first checks for an existing name with a COUNT query and only then inserts. The insert
 * and the update fill the same parameters through AddUserParameters. Each permission is stored as
 * 1 or 0 and read back as true only when it equals 1. Remove and Change report a missing user when
 * no row is affected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using Dapper;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using static System.Net.Mime.MediaTypeNames;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class UserRolesModel
    {
        /// <summary>
        /// 添加一个用户
        /// </summary>
        /// <param name="User">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesAdd(User User, out string ErrMessage)
        {
            ErrMessage = "";
            // A name already present stops the add with 用户已存在 before any insert runs.
            MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM `userroles` WHERE `UserName` = @UserName;");
            command.Parameters.Add("@UserName", MySqlDbType.VarString).Value = User.UserName;
            // Convert.ToInt32 turns a null scalar into 0, so a null result counts as no existing
            // user.
            if (Convert.ToInt32(SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray())) > 0)
            {
                ErrMessage = "用户已存在";
                return false;
            }
            command = new MySqlCommand("INSERT INTO `userroles`(`UserName`, `PassWord`, `AdminRole`, `DeviceRole`, `PersonsRole`, `HistoryRole`, `NoticeDisposeRole`, `ReadRole`) VALUES (@UserName,@PassWord,@AdminRole,@DeviceRole,@PersonsRole,@HistoryRole,@NoticeDisposeRole,@ReadRole);");
            AddUserParameters(command, User);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the eight parameters used by both the INSERT and the UPDATE, so the names must
        /// match both texts. The password is written as given, with null becoming an empty string,
        /// and each role flag is written as 1 or 0.
        /// </summary>
        private static void AddUserParameters(MySqlCommand command, User User)
        {
            command.Parameters.Add("@UserName", MySqlDbType.VarString).Value = User.UserName;
            command.Parameters.Add("@PassWord", MySqlDbType.VarString).Value = User.PassWord == null ? "" : User.PassWord;
            command.Parameters.Add("@AdminRole", MySqlDbType.Int32).Value = User.AdminRole ? 1 : 0;
            command.Parameters.Add("@DeviceRole", MySqlDbType.Int32).Value = User.DeviceRole ? 1 : 0;
            command.Parameters.Add("@PersonsRole", MySqlDbType.Int32).Value = User.PersonsRole ? 1 : 0;
            command.Parameters.Add("@HistoryRole", MySqlDbType.Int32).Value = User.HistoryRole ? 1 : 0;
            command.Parameters.Add("@NoticeDisposeRole", MySqlDbType.Int32).Value = User.NoticeDisposeRole ? 1 : 0;
            command.Parameters.Add("@ReadRole", MySqlDbType.Int32).Value = User.ReadRole ? 1 : 0;
        }

        /// <summary>
        /// 查询全部用户信息
        /// </summary>
        /// <param name="UserList">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesQuery(out List<User> UserList, out string ErrMessage)
        {
            ErrMessage = "";
            UserList = new List<User>();
            // There is no ORDER BY, so the list comes back in whatever order the database returns.
            string Sql = "SELECT `UserName`, `PassWord`, `AdminRole`, `DeviceRole`, `PersonsRole`, `HistoryRole`, `NoticeDisposeRole`, `ReadRole` FROM `userroles`";
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, Sql, out Result))
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // Roles are compared with 1, so any stored value other than 1 reads as false.
                UserList.Add(new User
                {
                    UserName = row[0].ToString(),
                    PassWord = row[1].ToString(),
                    AdminRole = Convert.ToInt32(row[2]) == 1,
                    DeviceRole = Convert.ToInt32(row[3]) == 1,
                    PersonsRole = Convert.ToInt32(row[4]) == 1,
                    HistoryRole = Convert.ToInt32(row[5]) == 1,
                    NoticeDisposeRole = Convert.ToInt32(row[6]) == 1,
                    ReadRole = Convert.ToInt32(row[7]) == 1
                });
            }
            return true;
        }

        /// <summary>
        /// 删除一个用户
        /// </summary>
        /// <param name="UserName">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesRemove(string UserName, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `userroles` WHERE `UserName` = @UserName;");
            command.Parameters.Add("@UserName", MySqlDbType.VarString).Value = UserName;
            // Matching is exact on UserName, and 0 deleted rows becomes 用户不存在.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "用户不存在";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 修改一个用户
        /// </summary>
        /// <param name="User">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesChange(User User, out string ErrMessage)
        {
            ErrMessage = "";
            // UserName only selects the row and cannot be changed here. The password and all six
            // roles are overwritten from the User object.
            MySqlCommand command = new MySqlCommand("UPDATE `userroles` SET `PassWord` = @PassWord, `AdminRole` = @AdminRole, `DeviceRole` = @DeviceRole, `PersonsRole` = @PersonsRole, `HistoryRole` = @HistoryRole, `NoticeDisposeRole` = @NoticeDisposeRole, `ReadRole` = @ReadRole WHERE `UserName` = @UserName;");
            AddUserParameters(command, User);
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "用户不存在";
                return false;
            }
            return true;
        }
    }
}
