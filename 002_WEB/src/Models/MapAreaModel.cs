/*
 * Keeps the map configuration text, the areas and the subdomains in step. MapAreaAdd parses the
 * posted JSON, stores the text unchanged in row 1, then passes its tracks to AreaAdd, which
 * updates the length of each named area or inserts the area when no row was updated. AddArea,
 * ChangeArea and RemoveArea manage single areas by Id: a rename also renames the SuperiorArea of
 * its subdomains, and a removal deletes them first. Subdomain add and change require an area of
 * the named SuperiorArea, and the two AreaName overloads serve as the existence tests and supply
 * the old name for the cascades.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Data;
using MySql.Data.MySqlClient;
using Dapper;
using System.Data.SqlTypes;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Map configuration (one row of `mapareaconfig`), areas (`area`) and subdomains (`subdomain`).
    /// Subdomains name their area by its name (SuperiorArea), like branches in BranchModel.
    /// </summary>
    public class MapAreaModel
    {
        public bool MapAreaAdd(string Data, out string ErrMessage)
        {
            ErrMessage = "";
            MapAreaConfigData config;
            try
            {
                // Text that is not JSON of this shape throws a JsonException, which is reported
                // with its message.
                config = JsonConvert.DeserializeObject<MapAreaConfigData>(Data);
            }
            catch (JsonException ex)
            {
                ErrMessage = $"地图配置格式错误: {ex.Message}";
                return false;
            }
            // Text that parses to null, such as the JSON literal null, is rejected here.
            if (config == null)
            {
                ErrMessage = "地图配置为空";
                return false;
            }
            // The fixed Id 1 and the duplicate-key update keep a single configuration row: the
            // first save inserts it and later saves overwrite Data.
            MySqlCommand command = new MySqlCommand("INSERT INTO `mapareaconfig`(`Id`, `Data`) VALUES (1,@Data) ON DUPLICATE KEY UPDATE `Data` = @Data;");
            // The original text is stored, not a re-serialized config, so MapAreaQuery returns
            // exactly what was posted.
            command.Parameters.Add("@Data", MySqlDbType.LongText).Value = Data;
            // MySQL can report 0 for an upsert that leaves the stored text unchanged, so only a
            // negative count is treated as failure.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) < 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            // The tracks of the configuration become the areas.
            return AreaAdd(config.track ?? new List<MapAreaData>(), out ErrMessage);
        }

        public bool MapAreaQuery(out string Data, out string ErrMessage)
        {
            Data = "";
            ErrMessage = "";
            // Reads only row 1, the row MapAreaAdd writes.
            object Result = SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, "SELECT `Data` FROM `mapareaconfig` WHERE `Id` = 1;");
            // A null or DBNull result gives the not-configured message and false, with Data left
            // empty.
            if (Result == null || Result == DBNull.Value)
            {
                ErrMessage = "尚未配置地图";
                return false;
            }
            Data = Result.ToString();
            return true;
        }

        /// <summary>
        /// Tracks are matched to areas by name. Areas named by no track are neither removed nor
        /// changed, and a null list makes the Where call throw.
        /// </summary>
        public bool AreaAdd(List<MapAreaData> MapAreaData, out string ErrMessage)
        {
            ErrMessage = "";
            // Tracks with a null or empty Area are skipped.
            foreach (MapAreaData track in MapAreaData.Where(e => !string.IsNullOrEmpty(e.Area)))
            {
                // The length of a track is its farthest distance.
                float length = track.Distance == null || track.Distance.Count == 0 ? 0 : track.Distance.Max();
                // A Distance of [0, 120.5, 80] gives a length of 120.5. When ChangeAreaLength
                // reports an updated row the area is taken as present and no insert follows;
                // otherwise a new area row is made with a generated Id.
                if (ChangeAreaLength(track.Area, length))
                {
                    continue;
                }
                MySqlCommand command = new MySqlCommand("INSERT INTO `area`(`Id`, `Name`, `Length`) VALUES (@Id,@Name,@Length);");
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = UniqueGenerator.GenerateUniqueIntId();
                command.Parameters.Add("@Name", MySqlDbType.VarString).Value = track.Area;
                command.Parameters.Add("@Length", MySqlDbType.Float).Value = length;
                // The loop stops at the first failed insert; areas already written stay.
                if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                                command.Parameters.ToArray()) <= 0)
                {
                    ErrMessage = "数据库错误!";
                    return false;
                }
            }
            return true;
        }

        public bool AreaQuery(out List<AreaDataInfo> AreaDataInfo, out string ErrMessage)
        {
            AreaDataInfo = new List<AreaDataInfo>();
            ErrMessage = "";
            // Rows come in Id order and are read by index, so the SELECT list and the indexes
            // change together.
            string Sql = "SELECT `Id`, `Name`, `Length`, `Location`, `VirtualTrolley`, `YangongLocation`, `ErchenLocation`, `FangshuiLocation`, `KaiwaLocation` FROM `area` ORDER BY `Id`;";
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, Sql, out DataTable Result))
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            foreach (DataRow row in Result.Rows)
            {
                // VirtualTrolley reads as true for any non-zero stored value; a NULL in a numeric
                // column makes Convert throw.
                AreaDataInfo.Add(new AreaDataInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    Length = Convert.ToSingle(row[2]),
                    Location = Convert.ToInt32(row[3]),
                    VirtualTrolley = Convert.ToBoolean(row[4]),
                    YangongLocation = Convert.ToSingle(row[5]),
                    ErchenLocation = Convert.ToSingle(row[6]),
                    FangshuiLocation = Convert.ToSingle(row[7]),
                    KaiwaLocation = Convert.ToSingle(row[8])
                });
            }
            return true;
        }

        public bool AddArea(AreaData AreaData, out string ErrMessage)
        {
            ErrMessage = "";
            // Names must be unique: an existing area of the same name, with a null name compared
            // as empty, stops the add.
            if (AreaName(AreaData.Data.Name) != null)
            {
                ErrMessage = "区域名称已存在";
                return false;
            }
            MySqlCommand command = AreaCommand("INSERT INTO `area`(`Id`, `Name`, `Length`, `Location`, `VirtualTrolley`, `YangongLocation`, `ErchenLocation`, `FangshuiLocation`, `KaiwaLocation`) " +
                "VALUES (@Id,@Name,@Length,@Location,@VirtualTrolley,@YangongLocation,@ErchenLocation,@FangshuiLocation,@KaiwaLocation);", AreaData.Data);
            // AreaCommand bound @Id from the request; it is replaced here by a generated Id, so a
            // posted Id is ignored.
            command.Parameters["@Id"].Value = UniqueGenerator.GenerateUniqueIntId();
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }

        public bool ChangeArea(AreaData AreaData, out string ErrMessage)
        {
            ErrMessage = "";
            // The old name is read before the update because the subdomain cascade below needs it;
            // an unknown Id stops here.
            string OldName = AreaName(AreaData.Data.Id);
            if (OldName == null)
            {
                ErrMessage = "区域不存在";
                return false;
            }
            MySqlCommand command = AreaCommand("UPDATE `area` SET `Name` = @Name, `Length` = @Length, `Location` = @Location, `VirtualTrolley` = @VirtualTrolley, `YangongLocation` = @YangongLocation, " +
                "`ErchenLocation` = @ErchenLocation, `FangshuiLocation` = @FangshuiLocation, `KaiwaLocation` = @KaiwaLocation WHERE `Id` = @Id;", AreaData.Data);
            // Zero or fewer updated rows give the database error, and the subdomains are then left
            // alone.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            // Subdomains follow a renamed area.
            command = new MySqlCommand("UPDATE `subdomain` SET `SuperiorArea` = @Name WHERE `SuperiorArea` = @OldName;");
            // The new name follows the same null-to-empty rule AreaCommand uses, so subdomains
            // match the stored area name.
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = AreaData.Data.Name == null ? "" : AreaData.Data.Name;
            command.Parameters.Add("@OldName", MySqlDbType.VarString).Value = OldName;
            // Its count is not checked: an area with no subdomains updates zero rows and the
            // change still succeeds.
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray());
            return true;
        }

        /// <summary>
        /// Sets the length of every area with that name and returns true only when the database
        /// reports at least one affected row; no message is produced.
        /// </summary>
        public bool ChangeAreaLength(string area_name, float length)
        {
            MySqlCommand command = new MySqlCommand("UPDATE `area` SET `Length` = @Length WHERE `Name` = @Name;");
            command.Parameters.Add("@Length", MySqlDbType.Float).Value = length;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = area_name;
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) > 0;
        }

        /// <summary>
        /// Removes the area and its subdomains.
        /// </summary>
        public bool RemoveArea(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            // The name is read before anything is deleted, since the subdomains are matched by it.
            string Name = AreaName(RequestObj.Id);
            if (Name == null)
            {
                ErrMessage = "区域不存在";
                return false;
            }
            MySqlCommand command = new MySqlCommand("DELETE FROM `subdomain` WHERE `SuperiorArea` = @Name;");
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Name;
            // Subdomains go first and the count is not checked, as an area may have none. If the
            // area delete below fails, the subdomains are already gone.
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray());
            command = new MySqlCommand("DELETE FROM `area` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }
        public bool AddSubdomain(SubdomainData SubdomainData, out string ErrMessage)
        {
            ErrMessage = "";
            // The parent is looked up by name; a null SuperiorArea is looked up as an empty name.
            if (AreaName(SubdomainData.Data.SuperiorArea) == null)
            {
                ErrMessage = "上级区域不存在";
                return false;
            }
            MySqlCommand command = SubdomainCommand("INSERT INTO `subdomain`(`Id`, `Name`, `SuperiorArea`, `Start`, `End`, `MaxPersons`, `MaxCars`, `width`, `startMileageX`, `endMileageX`, `mapPoint`) " +
                "VALUES (@Id,@Name,@SuperiorArea,@Start,@End,@MaxPersons,@MaxCars,@width,@startMileageX,@endMileageX,@mapPoint);", SubdomainData.Data);
            // As with areas, a posted Id is replaced by a generated one.
            command.Parameters["@Id"].Value = UniqueGenerator.GenerateUniqueIntId();
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            return true;
        }

        public bool ChangeSubdomain(SubdomainData SubdomainData, out string ErrMessage)
        {
            ErrMessage = "";
            // The parent check also runs on change, so a subdomain cannot be moved under an
            // unknown area name.
            if (AreaName(SubdomainData.Data.SuperiorArea) == null)
            {
                ErrMessage = "上级区域不存在";
                return false;
            }
            MySqlCommand command = SubdomainCommand("UPDATE `subdomain` SET `Name` = @Name, `SuperiorArea` = @SuperiorArea, `Start` = @Start, `End` = @End, `MaxPersons` = @MaxPersons, `MaxCars` = @MaxCars, " +
                "`width` = @width, `startMileageX` = @startMileageX, `endMileageX` = @endMileageX, `mapPoint` = @mapPoint WHERE `Id` = @Id;", SubdomainData.Data);
            // Zero or fewer updated rows give the not-found message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "子域不存在";
                return false;
            }
            return true;
        }
        /// <summary>
        /// The subdomains of SuperiorArea; all subdomains when SuperiorArea is empty.
        /// </summary>
        public bool QuerySubdomain(out List<SubdomainDataInfo> SubdomainDataInfo, string SuperiorArea, out string ErrMessage)
        {
            SubdomainDataInfo = new List<SubdomainDataInfo>();
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("SELECT `Id`, `Name`, `SuperiorArea`, `Start`, `End`, `MaxPersons`, `MaxCars`, `width`, `startMileageX`, `endMileageX`, `mapPoint` FROM `subdomain`" +
                (string.IsNullOrEmpty(SuperiorArea) ? "" : " WHERE `SuperiorArea` = @SuperiorArea") + " ORDER BY `Start`;");
            // Bound in both cases; without the WHERE clause the statement does not refer to it.
            command.Parameters.Add("@SuperiorArea", MySqlDbType.VarString).Value = SuperiorArea;
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, command.CommandText, out DataTable Result, command.Parameters.ToArray()))
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            // No rows is reported as a failure with a message rather than an empty success, so
            // callers see false for an area without subdomains.
            if (Result.Rows.Count == 0)
            {
                ErrMessage = "该区域没有子域";
                return false;
            }
            // mapPoint is stored as JSON text and parsed back here; text Json.NET cannot parse
            // throws from inside the loop.
            foreach (DataRow row in Result.Rows)
            {
                SubdomainDataInfo.Add(new SubdomainDataInfo
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    SuperiorArea = row[2].ToString(),
                    Start = Convert.ToSingle(row[3]),
                    End = Convert.ToSingle(row[4]),
                    MaxPersons = Convert.ToInt32(row[5]),
                    MaxCars = Convert.ToInt32(row[6]),
                    width = Convert.ToSingle(row[7]),
                    startMileageX = Convert.ToSingle(row[8]),
                    endMileageX = Convert.ToSingle(row[9]),
                    mapPoint = JsonConvert.DeserializeObject<List<MapPoint>>(row[10].ToString())
                });
            }
            return true;
        }

        public bool RemoveSubdomain(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            MySqlCommand command = new MySqlCommand("DELETE FROM `subdomain` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = RequestObj.Id;
            // Zero rows deleted gives the not-found message.
            if (SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, command.CommandText,
                            command.Parameters.ToArray()) <= 0)
            {
                ErrMessage = "子域不存在";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Name of the area with this Id, or null.
        /// </summary>
        private string AreaName(int Id)
        {
            MySqlCommand command = new MySqlCommand("SELECT `Name` FROM `area` WHERE `Id` = @Id;");
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Id;
            return SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray())?.ToString();
        }

        /// <summary>
        /// Name of the area with this name, or null.
        /// </summary>
        private string AreaName(string Name)
        {
            MySqlCommand command = new MySqlCommand("SELECT `Name` FROM `area` WHERE `Name` = @Name;");
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Name == null ? "" : Name;
            return SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, command.CommandText, command.Parameters.ToArray())?.ToString();
        }

        private static MySqlCommand AreaCommand(string Sql, AreaDataInfo Data)
        {
            MySqlCommand command = new MySqlCommand(Sql);
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Data.Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@Length", MySqlDbType.Float).Value = Data.Length;
            command.Parameters.Add("@Location", MySqlDbType.Int32).Value = Data.Location;
            command.Parameters.Add("@VirtualTrolley", MySqlDbType.Int32).Value = Data.VirtualTrolley ? 1 : 0;
            command.Parameters.Add("@YangongLocation", MySqlDbType.Float).Value = Data.YangongLocation;
            command.Parameters.Add("@ErchenLocation", MySqlDbType.Float).Value = Data.ErchenLocation;
            command.Parameters.Add("@FangshuiLocation", MySqlDbType.Float).Value = Data.FangshuiLocation;
            command.Parameters.Add("@KaiwaLocation", MySqlDbType.Float).Value = Data.KaiwaLocation;
            return command;
        }

        private static MySqlCommand SubdomainCommand(string Sql, SubdomainDataInfo Data)
        {
            MySqlCommand command = new MySqlCommand(Sql);
            command.Parameters.Add("@Id", MySqlDbType.Int32).Value = Data.Id;
            command.Parameters.Add("@Name", MySqlDbType.VarString).Value = Data.Name == null ? "" : Data.Name;
            command.Parameters.Add("@SuperiorArea", MySqlDbType.VarString).Value = Data.SuperiorArea;
            command.Parameters.Add("@Start", MySqlDbType.Float).Value = Data.Start;
            command.Parameters.Add("@End", MySqlDbType.Float).Value = Data.End;
            command.Parameters.Add("@MaxPersons", MySqlDbType.Int32).Value = Data.MaxPersons;
            command.Parameters.Add("@MaxCars", MySqlDbType.Int32).Value = Data.MaxCars;
            command.Parameters.Add("@width", MySqlDbType.Float).Value = Data.width;
            command.Parameters.Add("@startMileageX", MySqlDbType.Float).Value = Data.startMileageX;
            command.Parameters.Add("@endMileageX", MySqlDbType.Float).Value = Data.endMileageX;
            // A null mapPoint is stored as the JSON text [], so a row written here never holds a
            // null mapPoint text.
            command.Parameters.Add("@mapPoint", MySqlDbType.LongText).Value = JsonConvert.SerializeObject(Data.mapPoint ?? new List<MapPoint>());
            return command;
        }
    }
}
