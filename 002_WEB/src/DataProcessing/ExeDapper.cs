/*
 * Reads and writes the staff statistics tables of the configured MySQL database, with each method
 * opening its own connection and the using block closing it. Load and save pairs back the
 * in-memory state: the enabled-personnel list, the online-people list stored as one JSON row per
 * card, and the daily in and out counts. Person and car access records are inserted as JSON plus
 * selected columns, pruned by date and read back for attendance pairing. Failures are caught here:
 * most methods log and return false, null or 0, and the ErrMessage methods return the exception
 * text instead. The sign-in methods leave errors to SQLHelper.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 统计容器的数据库读写（Dapper）
    /// </summary>
    public static class ExeDapper
    {
        /// <summary>
        /// 安全预警等级表
        /// </summary>
        public const string SAFETY_WARNING_LEVEL_TABLE = "safetywarninglevel";

        /// <summary>
        /// 人员点位记录类型：故障（未超时进入危险区）
        /// </summary>
        public const int PersonsPoint_FAULT_WORK_TYPE = 1;
        /// <summary>
        /// 人员出入记录类型：未戴安全帽、安全帽报警、安全帽未报警、陌生人报警、陌生人未报警
        /// </summary>
        public const int PersonsRecord_NoSafeCasque_WORK_TYPE = 1;
        /// <summary>
        /// The codes run 1 to 5 in order, and 1 is also PersonsPoint_FAULT_WORK_TYPE, so a code
        /// only has meaning together with the kind of record it belongs to.
        /// </summary>
        public const int PersonsRecord_SafeAlarm_WORK_TYPE = 2;
        public const int PersonsRecord_SafeNoAlarm_WORK_TYPE = 3;
        public const int PersonsRecord_StrangerAlarm_WORK_TYPE = 4;
        public const int PersonsRecord_StrangerNoAlarm_WORK_TYPE = 5;

        /// <summary>
        /// 人员列表（Personnel 表中启用的人员），按卡号；出错返回 null
        /// </summary>
        public static ConcurrentDictionary<int, PersonsInfo> PersonsListSearch()
        {
            // A failed connection, query or mapping returns null rather than throwing, so callers
            // must test for null as well as for an empty dictionary.
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // A new dictionary is built on each call, so a result never carries entries
                    // from an earlier load.
                    ConcurrentDictionary<int, PersonsInfo> list = new ConcurrentDictionary<int, PersonsInfo>();
                    foreach (PersonsInfo item in conn.Query<PersonsInfo>("SELECT * FROM `Personnel` WHERE `Exists` = 1;"))
                    {
                        // The indexer does not throw on a repeated card: if two enabled rows share
                        // CardId 7, the later row read is the one kept.
                        list[item.CardId] = item;
                    }
                    return list;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.PersonsListSearch", ex);
                return null;
            }
        }

        /// <summary>
        /// 在线人员列表（onlinepersons 表，SaveOnlinePersons 所存）
        /// </summary>
        public static bool PersonsListSearch(ref ConcurrentDictionary<int, OnlinePeopleInfo> list, out string ErrMessage)
        {
            // This is set before the try so the out parameter is "" on success.
            ErrMessage = "";
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // Each Info column holds one person serialized as JSON by SaveOnlinePersons.
                    foreach (string info in conn.Query<string>("SELECT `Info` FROM `onlinepersons`;"))
                    {
                        // Text that cannot be read as an OnlinePeopleInfo throws, and the
                        // exception is caught below. Entries merged before that row stay in list.
                        OnlinePeopleInfo item = JsonConvert.DeserializeObject<OnlinePeopleInfo>(info);
                        // This merges into the caller's dictionary without clearing it, so cards
                        // absent from the table keep their entries and cards present are
                        // overwritten.
                        list[item.CardId] = item;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 保存在线人员列表（onlinepersons 表）
        /// </summary>
        public static bool SaveOnlinePersons(IEnumerable<OnlinePeopleInfo> list)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // The connection is opened explicitly because BeginTransaction needs an open
                    // connection.
                    conn.Open();
                    // The delete and insert share one transaction. If anything throws before
                    // Commit, disposing the uncommitted transaction rolls it back and leaves the
                    // earlier rows in place.
                    using (var tran = conn.BeginTransaction())
                    {
                        conn.Execute("DELETE FROM `onlinepersons`;", transaction: tran);
                        // Dapper runs the insert once for each element, storing CardId and the
                        // whole object as JSON. An empty list leaves the table empty after the
                        // delete.
                        conn.Execute("INSERT INTO `onlinepersons`(`CardId`, `Info`) VALUES (@CardId, @Info);",
                            list.Select(e => new { e.CardId, Info = JsonConvert.SerializeObject(e) }), tran);
                        tran.Commit();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.SaveOnlinePersons", ex);
                return false;
            }
        }

        /// <summary>
        /// 人员单日入、出次数（personentercount 表，Direction IN / OUT）
        /// </summary>
        public static bool PersonsEnterCountListSearch(out IDictionary<int, PersonEnterCountInfo> EnterCountData, out IDictionary<int, PersonEnterCountInfo> ExportCountData, out string ErrMessage)
        {
            // Both outputs are assigned before the try, so a failed load hands back empty
            // dictionaries, not null.
            EnterCountData = new Dictionary<int, PersonEnterCountInfo>();
            ExportCountData = new Dictionary<int, PersonEnterCountInfo>();
            ErrMessage = "";
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    foreach (EnterCountRow row in conn.Query<EnterCountRow>("SELECT `CardId`, `Direction`, `Count`, `Time` FROM `personentercount`;"))
                    {
                        // A row whose Direction is exactly "IN" goes to EnterCountData; any other
                        // text goes to ExportCountData. For example, the row (5, "IN", 3) sets
                        // EnterCountData[5].Count to 3, and a later row for the same card and side
                        // replaces it.
                        PersonEnterCountInfo info = new PersonEnterCountInfo { CardId = row.CardId, Count = row.Count, Time = row.Time };
                        (row.Direction == "IN" ? EnterCountData : ExportCountData)[info.CardId] = info;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 保存人员单日入、出次数（personentercount 表）
        /// </summary>
        public static bool SavePersonEnterCount(IEnumerable<PersonEnterCountInfo> EnterCountData, IEnumerable<PersonEnterCountInfo> ExportCountData)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // REPLACE INTO overwrites a row that clashes on any unique key of the table
                    // and otherwise inserts one.
                    string sql = "REPLACE INTO `personentercount`(`CardId`, `Direction`, `Count`, `Time`) VALUES (@CardId, @Direction, @Count, @Time);";
                    // The IN and OUT batches run as separate statements without a transaction. If
                    // the OUT batch fails, the IN rows already written stay and the method returns
                    // false.
                    conn.Execute(sql, EnterCountData.Select(e => new { e.CardId, Direction = "IN", e.Count, e.Time }));
                    conn.Execute(sql, ExportCountData.Select(e => new { e.CardId, Direction = "OUT", e.Count, e.Time }));
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.SavePersonEnterCount", ex);
                return false;
            }
        }

        /// <summary>
        /// 写入一条人员出入记录（personsaccessrecords 表，视图 PersonsAccessRecord，WorkerALLInfo 为记录的 JSON）
        /// </summary>
        public static bool AddPersonsAccessRecord(PersonsRecordData data)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // The record is stored whole as JSON in WorkerALLInfo, which the attendance
                    // query reads back with JSON_EXTRACT '$.CardId'. The columns take Area as
                    // CameraType, Picture as CameraID, DeviceName as GateNo and Type as text in
                    // State, and Flag is always 0.
                    conn.Execute("INSERT INTO `personsaccessrecords`(`WorkerALLInfo`, `CameraType`, `CameraID`, `SnapTime`, `GateNo`, `Direction`, `State`, `Flag`) " +
                        "VALUES (@WorkerALLInfo, @CameraType, @CameraID, @SnapTime, @GateNo, @Direction, @State, 0);",
                        new
                        {
                            WorkerALLInfo = JsonConvert.SerializeObject(data),
                            CameraType = data.Area,
                            CameraID = data.Picture,
                            SnapTime = data.Time,
                            GateNo = data.DeviceName,
                            data.Direction,
                            State = data.Type.ToString()
                        });
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.AddPersonsAccessRecord", ex);
                return false;
            }
        }

        /// <summary>
        /// 写入一条车辆出入记录（CarsAccessRecord 表，CarAccessRecordBasic 为记录的 JSON）
        /// </summary>
        public static bool AddCarsAccessRecord(CarsRecordData data)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // The record is stored whole as JSON in CarAccessRecordBasic, Output goes into
                    // CarOutput, and Flag is always 0.
                    conn.Execute("INSERT INTO `CarsAccessRecord`(`CarAccessRecordBasic`, `CameraType`, `CameraID`, `SnapTime`, `GateNo`, `CarOutput`, `Flag`) " +
                        "VALUES (@CarAccessRecordBasic, @CameraType, @CameraID, @SnapTime, @GateNo, @CarOutput, 0);",
                        new
                        {
                            CarAccessRecordBasic = JsonConvert.SerializeObject(data),
                            data.CameraType,
                            data.CameraID,
                            data.SnapTime,
                            data.GateNo,
                            CarOutput = data.Output
                        });
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.AddCarsAccessRecord", ex);
                return false;
            }
        }

        /// <summary>
        /// 删除 before 之前的人员和车辆出入记录（历史数据保存天数），返回删除行数
        /// </summary>
        public static int DeleteAccessRecordsBefore(DateTime before)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // The two deletes are separate statements, and the result is their sum: 3
                    // person rows plus 2 car rows returns 5. If the car delete throws, 0 is
                    // returned even though the person rows are already gone.
                    return conn.Execute("DELETE FROM `personsaccessrecords` WHERE `SnapTime` < @before;", new { before })
                        + conn.Execute("DELETE FROM `CarsAccessRecord` WHERE `SnapTime` < @before;", new { before });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.DeleteAccessRecordsBefore", ex);
                return 0;
            }
        }

        /// <summary>
        /// 人员签到（Personnel.SignIn），返回改动行数
        /// </summary>
        public static int AddSignInRecord(int CardId)
        {
            // The result is the affected-row count, so 0 means no person has that CardId.
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "UPDATE `Personnel` SET `SignIn` = 1 WHERE `CardId` = @CardId;",
                new MySqlParameter("@CardId", CardId));
        }

        /// <summary>
        /// 清除全部签到，成功返回 1
        /// </summary>
        public static int ResetSignInRecord()
        {
            // Any non-negative count maps to 1, including 0 for an empty table; only a negative
            // result gives 0.
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "UPDATE `Personnel` SET `SignIn` = 0;") >= 0 ? 1 : 0;
        }

        /// <summary>
        /// 清除一人的签到
        /// </summary>
        public static int DelSignInRecord(int CardId)
        {
            // This mirrors AddSignInRecord, setting SignIn back to 0 for the one card.
            return SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "UPDATE `Personnel` SET `SignIn` = 0 WHERE `CardId` = @CardId;",
                new MySqlParameter("@CardId", CardId));
        }

        /// <summary>
        /// 考勤：按人把出入记录的每次入（IN）与其后的出（OUT）配成一段
        /// </summary>
        public static bool GetPersonsAttendanceRecode(string Branch, string Position, string StartTime, string EndTime, out List<AttendanceRecordInfo> ard, out string ErrMessage)
        {
            ard = new List<AttendanceRecordInfo>();
            ErrMessage = "";
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // Each record joins to Personnel through the CardId inside its JSON. The
                    // null-safe <=> keeps rows whose Flag is NULL and drops only Flag '1', and an
                    // empty or null filter disables that condition. Rows arrive per card in time
                    // order, with ties broken by Id.
                    var rows = conn.Query<AttendanceRow>("SELECT P.`CardId`, P.`Name`, A.`SnapTime`, A.`Direction` FROM `PersonsAccessRecord` A" +
                        " INNER JOIN `Personnel` P ON P.`CardId` = JSON_EXTRACT(A.`WorkerALLInfo`, '$.CardId')" +
                        " WHERE not(A.`Flag` <=> '1') AND (@Branch = '' OR P.`Branch` = @Branch) AND (@Position = '' OR P.`Position` = @Position)" +
                        " AND (@StartTime = '' OR A.`SnapTime` >= @StartTime) AND (@EndTime = '' OR A.`SnapTime` <= @EndTime)" +
                        " ORDER BY P.`CardId`, A.`SnapTime`, A.`Id`;",
                        new { Branch = Branch ?? "", Position = Position ?? "", StartTime = StartTime ?? "", EndTime = EndTime ?? "" });
                    // GroupBy keeps the query order within each group, so each person's rows stay
                    // chronological.
                    foreach (var person in rows.GroupBy(e => e.CardId))
                    {
                        // The person's name is taken from their first row.
                        AttendanceRecordInfo info = new AttendanceRecordInfo { Name = person.First().Name, Data = new List<AttendanceRecordInfoData>() };
                        // Holds the pending IN time, or null when no IN is waiting for an OUT.
                        DateTime? enter = null;
                        foreach (var row in person)
                        {
                            if (row.Direction == "IN")
                            {
                                // A second IN before any OUT replaces the pending one. IN 08:00,
                                // IN 09:00, OUT 10:00 yields one 60-minute segment starting at
                                // 09:00.
                                enter = row.SnapTime;
                            }
                            else if (row.Direction == "OUT" && enter != null)
                            {
                                // An OUT with no pending IN is skipped. With IN 08:00:00 and OUT
                                // 09:30:30, TotalTimeMinute is 90.5.
                                DateTime export = row.SnapTime;
                                info.Data.Add(new AttendanceRecordInfoData
                                {
                                    EnterTime = enter.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                    ExportTime = export.ToString("yyyy-MM-dd HH:mm:ss"),
                                    TotalTimeMinute = (export - enter.Value).TotalMinutes
                                });
                                // Clearing enter stops a second OUT from pairing with the same IN.
                                // A final IN with no OUT produces no segment.
                                enter = null;
                            }
                        }
                        // A person with no completed pair is still listed, with an empty Data.
                        ard.Add(info);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 子系统列表查询：0 虚拟步位设备，1 作业区（安全距离区段）
        /// </summary>
        public static bool SubnauticSearch<T>(ref List<T> list, int type)
        {
            // Any type other than 0, for example 2, selects safedistancesection. The table name
            // interpolated below can only be one of these two fixed names.
            string table = type == 0 ? "virtualstepdevice" : "safedistancesection";
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // list is replaced by a new list only on success; on failure the caller's list
                    // is left as it was passed.
                    list = conn.Query<T>($"SELECT * FROM `{table}` ORDER BY `Id`;").ToList();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"ExeDapper.SubnauticSearch {table}", ex);
                return false;
            }
        }

        /// <summary>
        /// 查询状态行，没有则执行插入语句补上；返回是否查到
        /// </summary>
        public static bool DapCheckStateSearch(string sql, string insertSql)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(SystemConfig.Instance().DBCon))
                {
                    // Any returned row counts as the state being present.
                    if (conn.Query(sql).Any())
                        return true;
                    // The insert runs only when the query found nothing. The method then returns
                    // false even if the insert succeeds, so false means either "was missing" or a
                    // logged failure.
                    conn.Execute(insertSql);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ExeDapper.DapCheckStateSearch", ex);
                return false;
            }
        }

        /// <summary>
        /// This private row type lets Dapper map the personentercount columns by name before they
        /// are copied into PersonEnterCountInfo.
        /// </summary>
        private class EnterCountRow
        {
            public int CardId { get; set; }
            public string Direction { get; set; }
            public int Count { get; set; }
            public DateTime Time { get; set; }
        }

        /// <summary>
        /// This private row type holds one joined attendance row, with SnapTime mapped to DateTime
        /// so durations can be subtracted.
        /// </summary>
        private class AttendanceRow
        {
            public int CardId { get; set; }
            public string Name { get; set; }
            public DateTime SnapTime { get; set; }
            public string Direction { get; set; }
        }
    }
}
