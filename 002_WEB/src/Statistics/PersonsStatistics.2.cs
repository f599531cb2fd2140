/*
 * Keeps the in-memory picture of the people in the tunnel: a registry of known persons loaded from
 * PersonsDB, a table of people currently online, and bags and queues of access records waiting for
 * upload. Init loads the registry and then seeds the online table from DataParse's live person
 * list, so it has to run before the checks that read either table. The entrance and exit calls
 * build an MPersonInfo from the live record in DataSer.OnlinePersons and hand it to
 * PersonsStatistics1. The Check methods filter repeated or too frequent passes by the times stored
 * per card. CheckPersonOnline reconciles one online entry with the live list and drops people who
 * have left it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Server;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// All state is static and shared by every caller; the tables are concurrent collections, and
    /// CheckPersonOnline also takes a lock on OnlinePeople around its read, check and write-back
    /// sequence.
    /// </summary>
    public static class PersonsStatistics
    {
        //当前在线人员
        public static ConcurrentDictionary<int, OnlinePeopleInfo> OnlinePeople = new ConcurrentDictionary<int, OnlinePeopleInfo>();
        //当前所有人员
        public static ConcurrentDictionary<int, PersonsInfo> PersonsList = new ConcurrentDictionary<int, PersonsInfo>();

        #region 数据上传

        //人员出入记录上传
        public static ConcurrentBag<PersonsRecordData> PersonsRecordData = new ConcurrentBag<PersonsRecordData>();
        //人员出入记录上传到小程序(无顺序)
        public static ConcurrentBag<PersonsRecordData> PlatfromPersonsRecordData = new ConcurrentBag<PersonsRecordData>();
        //实时人脸识别图片上传
        public static FaceRecordPictrueApiData FaceRecordPictrueApiDatas = new FaceRecordPictrueApiData();
        //最近5条人脸识别图片上传
        public static ConcurrentQueue<FaceRecordPictrueApiData> FaceRecordPictrueApiDatas5 = new ConcurrentQueue<FaceRecordPictrueApiData>();
        //陌生人人脸识别图片上传
        public static FaceRecordPictrueApiData StrangerFaceRecordPictrueApiDatas = new FaceRecordPictrueApiData();
        //最近五条记录
        public static ConcurrentQueue<PersonsRecordData> PersonsRecordData5 = new ConcurrentQueue<PersonsRecordData>();
        //最近15条记录
        public static ConcurrentQueue<PersonsRecordData> PersonsRecordData15 = new ConcurrentQueue<PersonsRecordData>();
        //人员轨迹记录上传
        public static ConcurrentBag<PersonsPonitRecordData> PersonsPonitRecordData = new ConcurrentBag<PersonsPonitRecordData>();
        //低功耗人员逐渐恢复
        //<key<CardId>,value<Power>>
        public static ConcurrentDictionary<int, byte> LowPowerWarningData = new ConcurrentDictionary<int, byte>();

        #endregion 数据上传

        #region 事件

        //推送人员轨迹
        public static event PushPersonPonitData PushPersonPonitDataEvent;

        //推送人员进出记录
        public static event PushPersonAccessData PushPersonAccessDataEvent;

        #endregion 事件

        //最小下井时间(重复进入认为是充电行为)
        public static ConcurrentDictionary<int, DateTime> PersonsRepeatEntranceTime = new ConcurrentDictionary<int, DateTime>();


        /// <summary>
        /// 更新人员目录
        /// </summary>
        /// <param name="ErrMessage">错误</param>
        /// <returns>结果</returns>
        public static bool UpdatePersonsList(out string ErrMessage)
        {
            // A missing registry is recreated before loading, so the merge below has a table to
            // write into.
            if (PersonsList == null)
            {
                PersonsList = new ConcurrentDictionary<int, PersonsInfo>();
            }
            // On a failed query the registry keeps its previous contents and ErrMessage carries
            // the query's error; rows are merged by id, so a person no longer returned by the
            // database stays in PersonsList, since nothing here removes entries.
            if (PersonsDB.QueryPersonsList(out System.Collections.Generic.List<PersonsInfo> p, out ErrMessage))
            {
                foreach (var item in p)
                {
                    PersonsList.AddOrUpdate(item.id, item, (key, oldValue) => item);
                }
                return true;
            }
            return false;
        }

        //人员在线总人数
        public static int AllPersonsCount = 0;
        //人员在线人数
        public static int SignInPersonsCount = 0;
        //人员离线人数
        public static int UnSignInPersonsCount = 0;

        /// <summary>
        /// Loads the registry, then reads the basic parameters, and only when both succeed copies
        /// every live person from DataParse's OnlinePersons into OnlinePeople; the first failure
        /// stops the chain, and ErrMessage holds the message of the step that failed.
        /// </summary>
        public static bool Init(out string ErrMessage)
        {
            if (UpdatePersonsList(out ErrMessage))
            {
                if (WebDB.QueryBasicParameters(out WebConfig WebConfig, out ErrMessage))
                {
                    foreach (DataParse.Parse.Mine.PersonInfo p in DataParse.Parse.Mine.PersonInfo.OnlinePersons.Values)
                    {
                        // The entry is built from the live record with its numeric counters
                        // zeroed, its state set to Awake and every timestamp argument set to
                        // DateTime.Now.
                        var op = new OnlinePeopleInfo(p.StationID, p.Area, p.Subdomain,
                            p.Name, p.SOSTime, p.SOSRemainTime
                            , p.WorkChange, p.Stationleave, p.Battery, 0,
                            p.Voltage, true, false, 0, DateTime.Now, 0, DateTime.Now,
                            0, DateTime.Now, 0, PositionState.Awake,
                            DateTime.Now, "0", p.DeviceName,
                            0, 0, p.CardId.StationID, DateTime.Now, p.Age);
                        // Keyed by the live record's StationID; an existing entry under that key
                        // is replaced.
                        OnlinePeople.AddOrUpdate(p.StationID, op, (key, oldValue) => op);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns false only while the power reading is above 0 and below
        /// PersonsStatistics1.WarningVoltageV. For example, with a warning level of 20, a reading
        /// of 15 records the card and fails; a later reading of 60 writes the recovery log line,
        /// removes the card and passes; a reading of 0 or above 100 passes without touching the
        /// table. The recovery line is written on every in-range reading, not only after a low one.
        /// </summary>
        private static bool CheckPower(隧道施工人员安全管理系统_WEB_.Data.OnlinePeopleInfo op)
        {
            byte Power = op.Power;
            if (Power < PersonsStatistics1.WarningVoltageV && Power > 0)
            {
                // TryAdd keeps the first low reading stored, so later low readings for the same
                // card do not overwrite it.
                LowPowerWarningData.TryAdd(op.CardId, Power);
                return false;
            }
            else if (Power >= PersonsStatistics1.WarningVoltageV && Power <= 100)
            {
                OperaLogs.OutPutSysLogs(Tags.Persons, $"{op.Name} 低功耗恢复 {op.Power}%,开始工作",
                    LogType.Information);
                LowPowerWarningData.TryRemove(op.CardId, out _);
                return true;
            }
            return true;//其他情况就不管了
        }

        /// <summary>
        /// The stored time is read before it is refreshed, and refreshed only when the call passes:
        /// the first sighting of a card, or more than MinEntranceTime minutes after its last pass.
        /// </summary>
        public static bool CheckMinEntranceTime(int CardId)
        {
            // With MinEntranceTime at 30 and a pass stored at 10:00, a call at 10:20 returns false
            // and keeps 10:00, while a call at 10:31 passes and stores 10:31; the window runs from
            // the last accepted pass, not from the last attempt.
            if (PersonsRepeatEntranceTime.TryGetValue(CardId, out DateTime min_entranceTime))
            {
                if (DateTime.Now > min_entranceTime.AddMinutes(WebConfigSer.MinEntranceTime))
                {
                    PersonsRepeatEntranceTime[CardId] = DateTime.Now;
                    return true;
                }
                return false;
            }
            //每次添加刷新最小下井时间
            PersonsRepeatEntranceTime.AddOrUpdate(CardId, DateTime.Now, (key, oldValue) => DateTime.Now);
            return true;
        }

        //人员进出次数过滤
        public static ConcurrentDictionary<int, PersonEnterCountInfo> PersonEnterCountData = new ConcurrentDictionary<int, PersonEnterCountInfo>();
        /// <summary>
        /// Exit counterpart of PersonEnterCountData, read by CheckPersonExportCount with the same
        /// entry type, hours window and limit.
        /// </summary>
        public static ConcurrentDictionary<int, PersonEnterCountInfo> PersonExportCountData = new ConcurrentDictionary<int, PersonEnterCountInfo>();

        /// <summary>
        /// With PersonEnterCheck off, every pass is accepted. Otherwise the first pass for a card
        /// opens a window of PersonEnterHours measured from its EnterTime; passes inside the window
        /// raise EnterCount, and a pass that brings the count to PersonEnterTimes is rejected. The
        /// first pass after the window closes replaces the entry and starts over. Example with 2
        /// hours and 3 times, if a new entry starts at 0: passes at 0:10 and 0:20 give 1 and 2 and
        /// pass, 0:30 gives 3 and is rejected, and a pass at 2:05 opens a new window.
        /// </summary>
        public static bool CheckPersonEnterCount(int CardId)
        {
            if (ConfigInfo.Current.PersonEnterCheck)
            {
                //超出时间清空数据
                if (PersonEnterCountData.TryAdd(CardId, new PersonEnterCountInfo(DateTime.Now, DateTime.Now)))
                {
                    return true;
                }
                else
                {
                    // If another thread removes the entry between TryAdd and this lookup, the
                    // lookup fails and the final return accepts the pass.
                    if (PersonEnterCountData.TryGetValue(CardId, out PersonEnterCountInfo pi))
                    {
                        if (DateTime.Now >= pi.EnterTime.AddHours(ConfigInfo.Current.PersonEnterHours))
                        {
                            // Remove and then add; if another thread re-adds the card in between,
                            // TryAdd fails and the pass is still accepted by the final return.
                            PersonEnterCountData.TryRemove(CardId, out _);
                            if (PersonEnterCountData.TryAdd(CardId,
                                    new PersonEnterCountInfo(DateTime.Now, DateTime.Now)))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            //如果下井时间不到ConfigInfo.Current.PersonEnterHours小时,上传次数加1
                            if (++pi.EnterCount >= ConfigInfo.Current.PersonEnterTimes)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same scheme as CheckPersonEnterCount, but the window is measured from ExportTime, and an
        /// entry whose ExportTime is unset counts as expired and is restarted. Exits share the
        /// PersonEnterCheck switch, PersonEnterHours and PersonEnterTimes with entrances, but keep
        /// their own counts in PersonExportCountData.
        /// </summary>
        public static bool CheckPersonExportCount(int CardId)
        {
            if (ConfigInfo.Current.PersonEnterCheck)
            {
                //超出时间清空数据
                if (PersonExportCountData.TryAdd(CardId, new PersonEnterCountInfo(DateTime.Now, DateTime.Now)))
                {
                    return true;
                }
                else
                {
                    if (PersonExportCountData.TryGetValue(CardId, out PersonEnterCountInfo pi))
                    {
                        // 判断是否超时
                        if (pi.ExportTime == default || DateTime.Now >= pi.ExportTime.AddHours(ConfigInfo.Current.PersonEnterHours))
                        {
                            PersonExportCountData.TryRemove(CardId, out _);
                            if (PersonExportCountData.TryAdd(CardId,
                                    new PersonEnterCountInfo(DateTime.Now, DateTime.Now)))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // Exits raise EnterCount on their own entry in PersonExportCountData,
                            // so they do not add to the entrance count.
                            if (++pi.EnterCount >= ConfigInfo.Current.PersonEnterTimes)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 过滤(STS上线移除,防止因过滤跳变导致的误判)
        /// </summary>
        public static bool CheckFluctuationFiltering(int CardId, OnlinePeopleInfo OP)
        {
            // A registry status of 6 passes without the live check; OP and OP.PersonsInfo must not
            // be null, since the status is read from them first.
            if (OP.PersonsInfo.Status == 6)
            {
                return true;
            }
            //识别出来的人员id不包含在已知人员id中说明是陌生人
            if (!DataSer.OnlinePersons.Contains(CardId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新人员当前的下井时间
        /// </summary>
        public static void UpdateOnlinePersonsStayTime()
        {
            // Only people still present in DataSer.OnlinePersons are touched: SignOutTime becomes
            // now and StayTime becomes the whole minutes since SignInTime. For example, a sign-in
            // at 08:00 read at 10:30 gives 150. Other entries keep their last values.
            foreach (OnlinePeopleInfo item in OnlinePeople.Values)
            {
                if (DataSer.OnlinePersons.Contains(item.CardId))
                {
                    // The entry is looked up again by its CardId, so the update lands only where
                    // the dictionary key equals that CardId.
                    if (OnlinePeople.TryGetValue(item.CardId, out OnlinePeopleInfo op))
                    {
                        op.SignOutTime = DateTime.Now;
                        op.StayTime = (int)DateTime.Now.Subtract(op.SignInTime).TotalMinutes;
                    }
                }
            }
        }

        /// <summary>
        /// Manual entrance for a card present in DataSer.OnlinePersons; any other card is ignored.
        /// Unlike PersonEntrance, it leaves OnlinePeople untouched, uses the live battery value,
        /// passes the manual alarm type with no picture, and pushes the Entrance direction every
        /// time.
        /// </summary>
        public static void PersonEntranceManual(int CardId, string Area, string DeviceName, float Distance)
        {
            if (DataSer.OnlinePersons.TryGet(CardId, out DataParse.Parse.Mine.PersonInfo pi))
            {
                var piData = new MPersonInfo(pi.StationID,
                    Area,
                    "",
                    Distance,
                    pi.Name,
                    pi.IsSOS,
                    pi.SOSTime,
                    pi.SOSRemainTime,
                    pi.Workchange,
                    pi.Stationleave,
                    pi.Battery,
                    0,
                    pi.Voltage,
                    false,
                    DateTime.Now,
                    0,
                    false,
                    0,
                    pi.ShiftTime,
                    pi.RemainTime, 0, "", DeviceName,
                    0, 0,
                    pi.CardId.StationID,
                    0,
                    DateTime.Now, 0, 0, 0, 0, "",
                    0, 0, 0, 0, "", "", pi.Age, pi.Phone, pi.Sex);
                PersonsStatistics1.PersonEntrance(piData, "", ConfigInfo.出井入井报警类型.手动操作);
                PersonsStatistics1.PersonAccessPushOnly(ConfigInfo.OperateTypeString, 出入方向.Entrance.ToString(),
                    DateTime.Now, pi, DeviceName);
            }
        }

        /// <summary>
        /// 人员入井
        /// </summary>
        /// <param name="PictureUuid">图片名称</param>
        /// <param name="Rule">规矩</param>
        public static void PersonEntrance(int CardId, string Area, string DeviceName
            , float Distance, byte Power, bool Warning, string PictureUuid = "", bool Entrance = true, bool Rule = true)
        {
            // Nothing happens for a card absent from DataSer.OnlinePersons. Power comes from the
            // caller rather than the live record, and Warning is passed to MPersonInfo as 3 or 0
            // and to the new online entry as the bool itself.
            if (DataSer.OnlinePersons.TryGet(CardId, out DataParse.Parse.Mine.PersonInfo pi))
            {
                var piData = new MPersonInfo(pi.StationID,
                    Area,
                    "",
                    Distance,
                    pi.Name,
                    pi.IsSOS,
                    pi.SOSTime,
                    pi.SOSRemainTime,
                    pi.Workchange,
                    pi.Stationleave,
                    Power,
                    0,
                    pi.Voltage,
                    false,
                    DateTime.Now,
                    0,
                    false,
                    0,
                    pi.ShiftTime,
                    pi.RemainTime, Warning ? 3u : 0u, "", DeviceName,
                    0, 0,
                    pi.CardId.StationID,
                    0,
                    DateTime.Now, 0, 0, 0, 0, "",
                    0, 0, 0, 0, "", "", pi.Age, pi.Phone, pi.Sex);
                // A fresh online entry replaces any previous one for the card, with its timestamp
                // arguments left at default, so sign-in data held on the old entry is discarded.
                Data.OnlinePeopleInfo onlinePeopleInfo = new Data.OnlinePeopleInfo(pi.StationID, Area, "", pi.Name, pi.SOSTime, pi.SOSRemainTime
                    , pi.Workchange, pi.Stationleave, Power, 0, pi.Voltage, Warning, false, 0, default,
                    0, default,
                    0, default, 0, Data.PositionState.Awake, default, "0",
                    DeviceName, 0, 0, pi.CardId.StationID, default, pi.Age);
                OnlinePeople.AddOrUpdate(CardId, onlinePeopleInfo, (key, oldValue) => onlinePeopleInfo);
                PersonsStatistics1.PersonEntrance(piData, PictureUuid, ConfigInfo.出井入井报警类型.正常);
                // Entrance set to false makes the push report the Exit direction, while the record
                // above is still filed through PersonEntrance with the normal alarm type.
                PersonsStatistics1.PersonAccessPushOnly(ConfigInfo.OperateTypeString, Entrance ? 出入方向.Entrance.ToString() : 出入方向.Exit.ToString(),
                    DateTime.Now, pi, DeviceName);
            }
        }

        /// <summary>
        /// Refreshes the face image and access-record sign through PersonsStatistics1, stamps the
        /// registry entry with the latest area, device and picture, and then queues one record for
        /// upload and an identical one for the platform; _ReadKJ1048.PersonsPost() is called once
        /// for each record.
        /// </summary>
        private static void PersonsRecord(int CardId, string Name, float Distance, string Area, string Subdomain, string DeviceName, string Direction, string PictureUuid = "")
        {
            PersonsStatistics1.UpdatePersonsFaceImg(CardId);
            PersonsStatistics1.UpdatePersonsAccessRecordSign(CardId);
            // The false result for a card missing from PersonsList is ignored, so the records
            // below are queued anyway.
            SetRecentlyRecord(CardId, Area, DeviceName, PictureUuid);
            PersonsRecordData.Add(new PersonsRecordData(CardId, Name, _ReadKJ1048.PersonsPost(), Distance, Area, Subdomain, DeviceName, Direction, DateTime.Now));
            PlatfromPersonsRecordData.Add(new PersonsRecordData(CardId, Name, _ReadKJ1048.PersonsPost(), Distance, Area, Subdomain, DeviceName, Direction, DateTime.Now));
        }

        /// <summary>
        /// 人员出井
        /// </summary>
        /// <param name="CardId">卡号</param>
        /// <param name="Distance">距离.</param>
        /// <param name="Area">区域</param>
        /// <param name="DeviceName">分站名称</param>
        /// <param name="Rule">规矩</param>
        public static void PersonExport(int CardId, float Distance, string Area, string DeviceName
            , string PictureUuid, bool Export, bool Rule)
        {
            // Nothing happens for a card absent from DataSer.OnlinePersons. Unlike PersonEntrance,
            // OnlinePeople is not touched here, and Export set to false makes the push report the
            // Entrance direction.
            if (DataSer.OnlinePersons.TryGet(CardId, out DataParse.Parse.Mine.PersonInfo pi))
            {
                MPersonInfo piData = new MPersonInfo(pi.StationID,
                    Area,
                    "",
                    Distance,
                    pi.Name,
                    pi.IsSOS,
                    pi.SOSTime,
                    pi.SOSRemainTime,
                    pi.Workchange,
                    pi.Stationleave,
                    pi.Battery,
                    0,
                    pi.Voltage,
                    false,
                    DateTime.Now,
                    0,
                    false,
                    0,
                    pi.ShiftTime,
                    pi.RemainTime, 0, "", DeviceName,
                    0, 0,
                    pi.CardId.StationID,
                    0,
                    DateTime.Now, 0, 0, 0, 0, "",
                    0, 0, 0, 0, "", "", pi.Age, pi.Phone, pi.Sex);
                PersonsStatistics1.PersonExport(piData, PictureUuid);
                PersonsStatistics1.PersonAccessPushOnly(ConfigInfo.OperateTypeString, Export ? 出入方向.Exit.ToString() : 出入方向.Entrance.ToString(),
                    DateTime.Now, pi, DeviceName);
            }
        }

        /// <summary>
        /// 人员最新一条刷卡记录
        /// </summary>
        public static bool SetRecentlyRecord(int CardId, string area, string devname, string picture)
        {
            // The fields are written on the object held in PersonsList, so the registry shows them
            // through that reference; an unknown card returns false with nothing written.
            if (PersonsList.TryGetValue(CardId, out PersonsInfo p))
            {
                p.RecentlyArea = area;
                p.RecentlyDevname = devname;
                p.RecentlyTime = DateTime.Now;
                p.PictureGuid = picture;
                PersonsList.TryUpdate(CardId, p, null);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 陌生人最新一条刷卡记录
        /// </summary>
        public static bool SetStrangerRecentlyRecord(string area, string devname, string picture)
        {
            // One shared object holds only the most recent stranger sighting; each call overwrites
            // all four fields.
            StrangerFaceRecordPictrueApiDatas.RecentlyArea = area;
            StrangerFaceRecordPictrueApiDatas.RecentlyDevname = devname;
            StrangerFaceRecordPictrueApiDatas.RecentlyTime = DateTime.Now;
            StrangerFaceRecordPictrueApiDatas.PictureGuid = picture;
            return true;
        }

        /// <summary>
        /// 更新人员签到字段(下井出井都要更新)
        /// </summary>
        public static bool SetPersonSignIn(int CardId)
        {
            // For a known card, the entry time is set to now and Sign to 1 on the stored object.
            // For an unknown card, PersonsStatistics1.AddNotNamePerson is called with now for both
            // times and 1, and false is returned.
            if (PersonsList.TryGetValue(CardId, out PersonsInfo p))
            {
                p.EnterTime = DateTime.Now;
                p.Sign = 1;
                PersonsList.TryUpdate(CardId, p, null);
            }
            else
            {
                PersonsStatistics1.AddNotNamePerson(CardId, DateTime.Now, DateTime.Now, 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears EnterTime and Sign on every registry entry in place; returns true even when the
        /// registry is empty.
        /// </summary>
        public static bool ResetPersonSignIn()
        {
            foreach (PersonsInfo p in PersonsList.Values)
            {
                p.EnterTime = default;
                p.Sign = 0;
                PersonsList.TryUpdate(p.id, p, null);
            }
            return true;
        }

        /// <summary>
        /// 更新当前存井人员的下井时间 在考勤页面走的全局刷新函数
        /// </summary>
        public static void PersonsTimeOutExit()
        {
            // For each online entry whose card is still live, a new MPersonInfo is built from the
            // live record's current area, device, distance, sign-in duration and export time,
            // wrapped in an OnlinePeopleInfo and passed to
            // PersonsStatistics1.UpdateOnlinePeopleInfoData under the live StationID. Entries that
            // are no longer live are skipped, not removed.
            foreach (var l in OnlinePeople.Values)
            {
                if (DataSer.OnlinePersons.Contains(l.CardId))
                {
                    DataSer.OnlinePersons.TryGet(l.CardId, out DataParse.Parse.Mine.PersonInfo pi);
                    var info = new MPersonInfo(pi.StationID,
                        pi.CurrentArea,
                        "",
                        pi.Distance,
                        pi.Name,
                        pi.IsSOS,
                        pi.SOSTime,
                        pi.SOSRemainTime,
                        pi.WorkChange,
                        pi.Stationleave,
                        pi.Battery,
                        0,
                        pi.Voltage,
                        false,
                        DateTime.Now,
                        0,
                        false,
                        0,
                        pi.ShiftTime,
                        pi.SignInDuration, 0, "", pi.CurrentDevice,
                        0, 0,
                        pi.CardId.StationID,
                        0,
                        pi.ExportTime, 0, 0, 0, 0, "",
                        0, 0, 0, 0, "", "", pi.Age, pi.Phone, pi.Sex);
                    var op = new OnlinePeopleInfo(info);
                    PersonsStatistics1.UpdateOnlinePeopleInfoData(info.StationID, op);
                }
            }
        }

        #region 查询/判断

        /// <summary>
        /// 查询在线人员
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.List<OnlinePeopleInfo> QueryPersonsList()
        {
            // ToList returns a separate list, so callers can enumerate it while the table keeps
            // changing.
            return OnlinePeople.Values.ToList();
        }

        public static bool CheckPersonExists(int CardId, out PersonsInfo PersonsInfo)
        {
            return PersonsList.TryGetValue(CardId, out PersonsInfo);
        }

        /// <summary>
        /// 检查人员是否上线,如果上线返回TRUE
        /// </summary>
        public static bool CheckPersonOnline(int CardId)
        {
            // tagP and name are used only by the fallback entries built below.
            double tagP = double.MaxValue;
            string name = string.Empty;

            // The lock makes calls to this method run one at a time; the other writers in this
            // class rely on the dictionary's own atomic operations instead.
            lock (OnlinePeople)
            {
                // The entry comes from OnlinePeople when present. Otherwise a fallback is built
                // from the registry record (area, name, sign-in and entry time), or with an empty
                // name for an unknown card, so op is never null below.
                var op = OnlinePeople.Values.FirstOrDefault(o => o.CardId == CardId) ??
                         (PersonsList.Values.FirstOrDefault(l => l.id == CardId) is
                         { } p
                             ? new OnlinePeopleInfo(CardId, p.Area, "-", p.Name, false, 1, 1, 0, 0, 0, false,
                                 false, tagP, default,
                                 0, p.SignIn, 0, p.EnterTime, 0, Data.PositionState.Awake, DateTime.Now, "-",
                                 "-", 0, 0,
                                 CardId, default)
                             : new OnlinePeopleInfo(CardId, name, "-", name, false, 1, 1, 0, 0, 0, false,
                                 false, tagP, default,
                                 0, default, 0, default, 0, Data.PositionState.Awake, DateTime.Now, "-",
                                 "-", 0, 0,
                                 CardId, default));

                
                // A card gone from the live list is dropped from OnlinePeople and the call returns
                // false; if there was nothing to remove, the error is logged with the fallback's
                // name and device, and the count refresh runs only after an actual removal.
                if (!DataSer.OnlinePersons.Contains(CardId))
                {
                    // 人员下线，移除或标记人员下线
                    if (!OnlinePeople.TryRemove(CardId, out OnlinePeopleInfo _))
                    {
                        OperaLogs.OutPutSysLogs(Tags.Persons, $"人员{op.Name} 离线失败，{op.DeviceName} 人员不在线列表中",
                            LogType.Error);
                    }
                    else
                    {
                        _readKj10482.OnlineCountRefresh();
                    }

                    return false;
                }
                else
                {
                    // 更新人员坐标
                    op.XPosition = DataSer.OnlinePersons.TryGet(CardId, out DataParse.Parse.Mine.PersonInfo pi)
                        ? pi.XPosition
                        : 0;
                    // Each field re-reads the live record, so a card that disappears during the
                    // update gets 0 or "-" instead of throwing.
                    op.YPosition = DataSer.OnlinePersons.TryGet(CardId, out DataParse.Parse.Mine.PersonInfo pf)
                        ? pf.YPosition
                        : 0;

                    // Whole minutes since sign-in; while SignInTime is still default, the count
                    // runs from year 1.
                    op.StayTime = (int)(DateTime.Now - op.SignInTime).TotalMinutes;

                    // 更新在线列表中的人员信息
                    op.DeviceName = DataSer.OnlinePersons.TryGet(CardId, out DataParse.Parse.Mine.PersonInfo pp)
                        ? pp.CurrentDevice
                        : "-";
                    op.Time = DateTime.Now;

                    DateTime lastexittime = op.SignOutTime;

                    _readKj10482.OnlineCountRefresh();

                    // 更新人员电量低是否恢复
                    if (!CheckPower(op))
                    {
                        // A low reading ends the call with false before the write-back below,
                        // though the fields above are already changed on op.
                        OperaLogs.OutPutSysLogs(Tags.权限, $"{op.Name}-{op.CardId} 人员在线信息设置失败，电量过低",
                            LogType.Error);
                        return false;
                    }

                    // i counts failed attempts, and 20 marks success and ends the loop, so at most
                    // 10 compare-and-swap attempts are made.
                    int key = CardId, i = 0;
                    while (i < 10)
                    {
                        // TryUpdate succeeds only while the stored value is still the one just
                        // read; when op is that same object, it is swapped in for itself.
                        if (!(OnlinePeople.TryGetValue(CardId, out OnlinePeopleInfo old) && OnlinePeople.TryUpdate(CardId, op, old)))
                        {
                            i++;
                            OperaLogs.OutPutSysLogs(Tags.权限, $"{op.Name}-{op.CardId} 人员在线信息设置失败",
                                LogType.Error);
                        }
                        else
                        {
                            i = 20;
                        }
                    }

                    // After 10 failed attempts, the entry is forced in by remove and add.
                    if (i != 20)
                    {
                        OperaLogs.OutPutSysLogs(Tags.权限, $"{op.Name}-{op.CardId} 人员在线信息更新失败,重置人员在线信息,再次尝试更新",
                            LogType.Error);
                        OnlinePeople.TryRemove(key, out _);
                        OnlinePeople.TryAdd(key, op);
                    }

                    // When CheckPersonAccessTime returns true for this card with status false, the
                    // person counts as signed out: times and stay are cleared, the entry is
                    // written back, and false is returned.
                    bool r = PersonsStatistics1.CheckPersonAccessTime(op, out int rl, out bool status);
                    if (r && rl == CardId && !status)
                    {
                        op.SignInTime = default;
                        op.StayTime = 0;
                        op.SignOutTime = default;
                        OnlinePeople[key] = op;
                        OperaLogs.OutPutSysLogs(Tags.考勤, $"{op.Name}-{op.CardId} 人员离线",
                            LogType.Information);
                        _readKj10482.OnlineCountRefresh();
                        return false;
                    }

                    // Reached only for a live card with acceptable power that was not signed out
                    // above.
                    PersonsStatistics1.CheckPersonOverdueAccess(CardId);
                    return true;
                }
            }
        }

        /// <summary>
        /// 重载
        /// </summary>
        public static bool CheckPersonOnline(int CardId, out OnlinePeopleInfo data)
        {
            // Finds the entry by its CardId field and returns false without calling the main check
            // when there is none. The main check finds the entry the same way and changes it in
            // place, so data shows the refreshed values; data is set to null when that check
            // fails.
            var op = OnlinePeople.Values.FirstOrDefault(l => l.CardId == CardId);
            if (op == null)
            {
                data = default;
                return false;
            }

            data = op;
            if (!CheckPersonOnline(CardId))
            {
                data = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 名字转卡号
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int NameGetCardId(string name)
        {
            // Online entries are searched before the registry; with duplicate names, the first
            // match in enumeration order wins, and 0 means no match.
            var result = OnlinePeople.Values.FirstOrDefault(o => o.Name == name);
            if (result != null)
            {
                return result.CardId;
            }

            var persons = PersonsList.Values.FirstOrDefault(p => p.name == name);
            return persons != null ? persons.id : 0;
        }

        #endregion 查询/判断

        #region 查询区域和支部数量

        //获取人员考勤信息
        public static bool GetPersonsAttendanceRecode(string Branch, string Position, string StartTime, string EndTime,
            out System.Collections.Generic.List<Data.AttendanceRecordInfo> ard, out string ErrMessage)
        {
            // On failure the query's own message is replaced by a fixed no-records text, and ard
            // keeps whatever the query set.
            if (PersonsDB.QueryAttendanceRecord(Branch, Position, StartTime, EndTime, out ard, out ErrMessage))
            {
                return true;
            }
            else
            {
                ErrMessage = "无记录";
                return false;
            }
        }

        // 人员下井统计信息
        public static int GetAreaSubdomainPersonsCount(string Area, string Subdomain)
        {
            // Area and Subdomain must both match exactly.
            return OnlinePeople.Values.Count(o => o.Subdomain == Subdomain && o.Area == Area);
        }

        /// <summary>
        /// 井下人员 剩余可下数量 电瓶车数量
        /// </summary>
        /// <returns></returns>
        public static PersonsCarCount GetPersonCarCount()
        {
            // 统计在线人员总数
            int allPersonsCount = OnlinePeople.Values.Count;

            // 统计最大人员定位卡数量
            int maxPersonLimit = ConfigSer.PositionCardCopiesNumber;

            // 计算剩余可下井人员数量
            int remainingPersonsCount = maxPersonLimit - allPersonsCount;

            // 统计最大电瓶车数量
            int maxBatteryCarCount = ConfigSer.RgvCarCopiesNumber;

            // 统计在线电瓶车总数
            int allRgvCarCount = OnlinePeople.Values.Count(o => o.CardId is > (int)CardScope.TVehicleStart
                                                               and < (int)CardScope.TVehicleEnd);

            // 计算剩余电瓶车数量
            int remainingBatteryCarCount = maxBatteryCarCount - allRgvCarCount;

            // 创建并返回 PersonsCarCount 对象
            return new PersonsCarCount(allPersonsCount, maxPersonLimit, remainingPersonsCount, allRgvCarCount, maxBatteryCarCount, remainingBatteryCarCount);
        }

        #endregion 查询区域和支部数量

        #region WebApi判断人员是否已上线

        // 处理请求
        public static bool CheckPersons(string wno)
        {
            // Compares the online entry's Name with wno exactly; the registry is not consulted.
            return OnlinePeople.Values.FirstOrDefault(l => l.Name == wno) != null;
        }

        //通过姓名获取上井卡号
        public static int GetCardId(string wno)
        {
            // Returns 0 when no online entry has that name.
            return OnlinePeople.Values.FirstOrDefault(l => l.Name == wno)?.CardId ?? 0;
        }

        #endregion WebApi判断人员是否已上线
    }
}
