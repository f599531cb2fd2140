/*
 * Adds, removes and lists rows of `map3dconfig` through SQLHelper, with Add and Remove passing
 * their values as parameters. Each method returns false with a Chinese message in ErrMessage on
 * failure, and true with ErrMessage empty on success.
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
    /// 3D地图配置 (table `map3dconfig`); the configuration is stored as the client sends it.
    /// </summary>
    public class Map3DConfigModel
    {
        public bool Map3DConfigAdd(Map3DConfig RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The MySqlCommand only carries the SQL text and its parameters, which are handed to
            // SQLHelper together with DBCon.
            MySqlCommand command = new MySqlCommand("INSERT INTO `map3dconfig`(`Id`, `Config`) VALUES (@Id,@Config);");
            // The Id is generated here rather than taken from the request.
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            // A null Config is stored as an empty string.
            command.Parameters.Add("@Config", MySqlDbType.LongText).Value = RequestObj.Data.Config == null ? "" : RequestObj.Data.Config;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }

        public bool Map3DConfigRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `map3dconfig` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero rows affected is reported as 配置不存在, the same as any other non-positive result.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "配置不存在";
                return false;
            }
            return true;
        }

        public bool Map3DConfigQuery(out List<Map3DConfigInfo> Map3DConfigInfo, out string ErrMessage)
        {
            Map3DConfigInfo = new List<Map3DConfigInfo>();
            ErrMessage = "";
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `Config` FROM `map3dconfig` ORDER BY `Id`;", out DataTable Result))
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            // Rows come back ordered by Id, and an empty table still returns true with an empty
            // list.
            foreach (DataRow row in Result.Rows)
            {
                Map3DConfigInfo.Add(new Map3DConfigInfo { Id = Convert.ToInt32(row[0]), Config = row[1].ToString() });
            }
            return true;
        }
    }
}
