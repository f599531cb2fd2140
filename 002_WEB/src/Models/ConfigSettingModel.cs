/*
 * Stores and loads the settings as a single row. ConfigSettingUpdata looks up the first row's Id
 * and then either updates that row or, when there is none, inserts one with a generated Id; both
 * paths bind the same text and user parameters and stamp the time with NOW(). GetConfigSetting
 * reads the first row's text, parses it as WebConfig and copies the parsed properties onto a fresh
 * instance through CopyModel.
 */
using log4net;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Reflection;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Configuration read and update. The settings document (WebConfig) is kept as one JSON text
    /// in the `configsetting` table, together with the user who saved it.
    /// </summary>
    public class ConfigSettingModel
    {
        public bool ConfigSettingUpdata(string text, string username, out string ErrMessage)
        {
            ErrMessage = "";
            // Only the Id is read here; the command is replaced below by the insert or the update,
            // so this first one carries no parameters.
            MySqlCommand command = new MySqlCommand("SELECT `Id` FROM `configsetting` LIMIT 1;");
            object id = SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText);
            // A null scalar is taken to mean no row is saved yet.
            if (id == null)
            {
                command = new MySqlCommand("INSERT INTO `configsetting`(`Id`, `ConfigText`, `UserName`, `UpdateTime`) VALUES (@Id,@ConfigText,@UserName,NOW());");
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
            }
            else
            {
                command = new MySqlCommand("UPDATE `configsetting` SET `ConfigText` = @ConfigText, `UserName` = @UserName, `UpdateTime` = NOW() WHERE `Id` = @Id;");
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = id;
            }
            command.Parameters.Add("@ConfigText", MySqlDbType.LongText).Value = text;
            // A null user name is stored as an empty string.
            command.Parameters.Add("@UserName", MySqlDbType.VarString).Value = username ?? "";
            // An affected-row count of zero or less gives the database error and false.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies each public property of source onto the target property of the same name, only
        /// where that target property exists, is writable and has exactly the same type; an int
        /// property is not copied onto a long one. Unmatched target properties keep their values.
        /// </summary>
        public static void CopyModel(object target, object source)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties())
            {
                PropertyInfo targetProperty = target.GetType().GetProperty(property.Name);
                if (targetProperty != null && targetProperty.CanWrite && targetProperty.PropertyType == property.PropertyType)
                {
                    targetProperty.SetValue(target, property.GetValue(source));
                }
            }
        }

        /// <summary>
        /// With nothing saved yet, WebConfig holds the defaults of the Config/ classes.
        /// </summary>
        public bool GetConfigSetting(out WebConfig WebConfig, out string ErrMessage)
        {
            WebConfig = new WebConfig();
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("SELECT `ConfigText` FROM `configsetting` LIMIT 1;");
            // A scalar that is not a string, such as null, skips parsing and returns true with the
            // defaults.
            if (SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText) is string text)
            {
                try
                {
                    CopyModel(WebConfig, JsonConvert.DeserializeObject<WebConfig>(text));
                }
                catch (JsonException ex)
                {
                    ErrMessage = "配置数据格式错误: " + ex.Message;
                    return false;
                }
            }
            return true;
        }
    }
}
