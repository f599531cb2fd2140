/*
 * Keeps in-memory tables of registered people, of cards currently seen online and of entry/exit
 * records, and decides from each position report whether a person has gone in or out.
 * UpdatePersonsList and Init fill PersonsList, OnlinePeople and the daily count tables from
 * ExeDapper; position handling drops any card missing from PersonsList, so they must run first.
 * PersonEntrance maps the distance, updates the card's OnlinePeopleInfo in place, runs the drift
 * filter, preheat, timeout and direction checks, and calls PersonsRecord. PersonsRecord builds the
 * record, attaches photos and adds it to the record bags and queues. PersonExport and
 * PersonsTimeOutExit write an exit directly, and the remaining methods read or count the shared
 * tables.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DataProcessing;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 人员统计
    /// </summary>
    public static class PersonsStatistics
    {
        /// <summary>
        /// 在线人员列表
        /// </summary>
        public static ConcurrentDictionary<int, OnlinePeopleInfo> OnlinePeople = new ConcurrentDictionary<int, OnlinePeopleInfo>(); // 定义一个字典对象
        /// <summary>
        /// 人员列表
        /// </summary>
        public static ConcurrentDictionary<int, PersonsInfo> PersonsList = new ConcurrentDictionary<int, PersonsInfo>(); // 定义一个字典对象
        /// <summary>
        /// 人员出入记录
        /// </summary>
        public static ConcurrentBag<PersonsRecordData> PersonsRecordData = new ConcurrentBag<PersonsRecordData>(); // 定义一个并发容器对象
        /// <summary>
        /// 人员出入记录
        /// </summary>
        public static ConcurrentBag<PersonsRecordData> PlatfromPersonsRecordData = new ConcurrentBag<PersonsRecordData>(); // 定义一个并发容器对象
        /// <summary>
        /// 人脸图片信息小于5KB
        /// </summary>
        public static FaceRecordPictrueApiData FaceRecordPictrueApiDatas = new FaceRecordPictrueApiData();
        /// <summary>
        /// 人脸图片信息 登记尺寸 80 100
        /// </summary>
        public static ConcurrentQueue<FaceRecordPictrueApiData> FaceRecordPictrueApiDatas5 = new ConcurrentQueue<FaceRecordPictrueApiData>();
        /// <summary>
        /// 陌生人人脸图片信息 登记尺寸 80 100
        /// </summary>
        public static FaceRecordPictrueApiData StrangerFaceRecordPictrueApiDatas = new FaceRecordPictrueApiData();
        /// <summary>
        /// 人员出入超速记录
        /// </summary>
        public static ConcurrentQueue<PersonsRecordData> PersonsRecordData5 = new ConcurrentQueue<PersonsRecordData>(); // 定义一个并发容器对象
        /// <summary>
        /// 人员出入记录--15天清除一次
        /// </summary>
        public static ConcurrentQueue<PersonsRecordData> PersonsRecordData15 = new ConcurrentQueue<PersonsRecordData>(); // 定义一个并发容器对象
        /// <summary>
        /// 卡片信息不对应详细记录
        /// </summary>
        public static ConcurrentBag<PersonsPonitRecordData> PersonsPonitRecordData = new ConcurrentBag<PersonsPonitRecordData>(); // 定义一个并发容器对象
        /// <summary>
        /// 低电压报警推送记录
        /// </summary>
        public static ConcurrentDictionary<int, byte> LowPowerWarningData = new ConcurrentDictionary<int, byte>();
        /// <summary>
        /// 人员上一次入出时间
        /// </summary>
        public static ConcurrentDictionary<int, DateTime> PersonsRepeatEntranceTime = new ConcurrentDictionary<int, DateTime>();
        /// <summary>
        /// 人员入出限制
        /// </summary>
        public static ConcurrentDictionary<int, PersonEnterCountInfo> PersonEnterCountData = new ConcurrentDictionary<int, PersonEnterCountInfo>();
        /// <summary>
        /// 人员出出限制
        /// </summary>
        public static ConcurrentDictionary<int, PersonEnterCountInfo> PersonExportCountData = new ConcurrentDictionary<int, PersonEnterCountInfo>();
        /// <summary>
        /// 总人数
        /// </summary>
        public static int AllPersonsCount;
        /// <summary>
        /// 已签到总人数
        /// </summary>
        public static int SignInPersonsCount;
        /// <summary>
        /// 未签到总人数
        /// </summary>
        public static int UnSignInPersonsCount;

        /// <summary>
        /// 错误警报
        /// </summary>
        public static event PushPersonPonitData PushPersonPonitDataEvent;
        /// <summary>
        /// 推送人员出入
        /// </summary>
        public static event PushPersonAccessData PushPersonAccessDataEvent;
        /// <summary>
        /// 推送人员信息
        /// </summary>
        public static event PushPersonsInfoChange PushPersonsInfoChangeEvent;

        /// <summary>
        /// 由数据库更新人员列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdatePersonsList(out string ErrMessage)
        {
            // Without the database flag the method stops here and PersonsList and AllPersonsCount
            // are left as they were.
            if (!基础数据.数据库是否可用)
            {
                mylog.Info($"PersonsStatistics UpdatePersonsList AddOrUpdate must false 数据库连接异常 ");
                ErrMessage = $"数据库连接异常";
                return false;
            }
            // A null result from the search is treated as failure, with nothing merged.
            ConcurrentDictionary<int, PersonsInfo> list = ExeDapper.PersonsListSearch();
            if (list == null)
            {
                mylog.Info($" Statistics UpdatePersonsList: get data is null");
                ErrMessage = $"PersonsStatistics UpdatePersonsList AddOrUpdate must false";
                return false;
            }
            try
            {

                // Merge only: each card from the database is added or replaced by card id. Entries
                // already in PersonsList that the database no longer returns are kept.
                foreach (var item in list)
                {
                    PersonsList.AddOrUpdate(item.Key, item.Value, (key, oldValue) => item.Value);
                }
            }
            catch (Exception ex)
            {
                // An exception part-way leaves the entries merged so far in place and does not
                // refresh AllPersonsCount.
                mylog.Error(ex);
                ErrMessage = $"PersonsStatistics UpdatePersonsList AddOrUpdate must false {ex}";
                return false;
            }
            // AllPersonsCount follows the merged table. An empty table makes the method return
            // false even though the load itself succeeded, with "count :0" in the message.
            AllPersonsCount = PersonsList.Count;
            if (PersonsList.Count > 0)
            {
                ErrMessage = $"人员信息表 AddOrUpdateList count :{PersonsList.Count}";
                return true;
            }
            else
            {
                ErrMessage = $"人员信息表 AddOrUpdateList count :{PersonsList.Count}";
                return false;
            }
        }
        /// <summary>
        /// 初始化在线人员列表，人员限制统计，人员签到数量
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Init(out string ErrMessage)
        {
            if (!基础数据.数据库是否可用)
            {
                ErrMessage = $"数据库连接异常";
                return false;
            }
            string strerr = "";
            // OnlinePeople is passed by ref, so the search can fill or replace the shared field
            // itself.
            if (ExeDapper.PersonsListSearch(ref OnlinePeople, out strerr))
            {
                foreach (var item in OnlinePeople)
                {
                    // Each loaded card is checked for a stale heartbeat. CheckPower returns true
                    // in every path, so the empty block runs for all of them.
                    if (CheckPower(item.Value))
                    {

                    }
                }
                
            }
            else
            {
                ErrMessage = $"ExeDapper.PersonsListSearch(ref OnlinePeople) Init err:{strerr}";
                mylog.Info($"ExeDapper.PersonsListSearch(ref OnlinePeople) Init err:{strerr}");
            }
            // A failure here is only logged and the rest of Init still runs.
            if (!UpdatePersonsList(out strerr))
            {
                ErrMessage = $"UpdatePersonsList Init err:{strerr}";
                mylog.Info($"UpdatePersonsList Init err:{strerr}");
            }
            // The stored per-card entry and exit counters are merged into the two limit tables by
            // card id.
            if (ExeDapper.PersonsEnterCountListSearch(out var EnterCountData, out var exportCountData, out strerr))
            {
                foreach (var item in EnterCountData)
                {
                    PersonEnterCountData.AddOrUpdate(item.Key, item.Value, (key, oldValue) => item.Value);
                }
                foreach (var item in exportCountData)
                {
                    PersonExportCountData.AddOrUpdate(item.Key, item.Value, (key, oldValue) => item.Value);
                }
            }
            else
            {
                ErrMessage = $"PersonEnterCount_SQL Init err:{strerr}";
                mylog.Info($"PersonEnterCount_SQL Init err:{strerr}");
            }
            // This assignment replaces any error message set above. Once the database flag passes,
            // Init returns true, so failed steps show only in the log.
            ErrMessage = $"人员信息表 Init done online count :{OnlinePeople.Count}";
            return true;
        }
        /// <summary>
        /// 检查低功耗
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckPower(OnlinePeopleInfo op)
        {
            // Only cards in online state 1 are checked. State 3 is the one GetPersonCarCount
            // counts as low power.
            if (op.OnlineState == 1)
            {
                // Stale means no connect for three heartbeat cycles. With HeartbeatCycle 10 and
                // ConnectTime 12:00:00, the card turns to state 3 from 12:00:30 on.
                if (DateTime.Now > op.ConnectTime.AddSeconds(op.HeartbeatCycle * 3))
                {
                    op.OnlineState = 3;
                    // Copies the new state into the stored entry; when op is already the stored
                    // object this changes nothing further.
                    OnlinePeople.AddOrUpdate(op.CardId, op, (key, oldValue) =>
                    {
                        oldValue.OnlineState = op.OnlineState;
                        return oldValue;
                    });
                    // A record is written when the stored state changes; LastState is the one stored
                    // before (0 for a card not seen yet).
                    LowPowerWarningData.TryGetValue(op.CardId, out byte LastState);
                    if (LowPowerWarningData.AddOrUpdate(op.CardId, (byte)op.OnlineState, (key, oldValue) => (byte)op.OnlineState) != LastState)
                    {
                        // First stale check of a card: LastState is 0, the stored value becomes 3,
                        // and one record is written. On later checks LastState is already 3 and no
                        // record follows until something stores a different value. The direction
                        // passed is op.State as it stands.
                        PersonsRecord(op.CardId, op.Name, op.DriftDistance, op.Area, op.Subdomain, op.DeviceName, op.State, op.PictureUuid);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 人员记录间隔
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckMinEntranceTime(int CardId)
        {
            // An interval of 0 turns the check off but still stamps the time, so the table stays
            // current if an interval is set later.
            if (基础数据.PersonsEnterIntervalTime == 0)
            {
                PersonsRepeatEntranceTime.AddOrUpdate(CardId, DateTime.Now, (key, oldValue) => DateTime.Now);
                return true;
            }
            else if (!PersonsRepeatEntranceTime.TryGetValue(CardId, out DateTime LastAccessTime))
            {
                PersonsRepeatEntranceTime.AddOrUpdate(CardId, DateTime.Now, (key, oldValue) => DateTime.Now);
                return true;
            }
            else
            {
                // A refused pass keeps the old timestamp, so the window counts from the last
                // accepted pass. With interval 60 and last pass 12:00:00, a pass at 12:00:30 is
                // refused and one at 12:01:01 is accepted.
                if (DateTime.Now > LastAccessTime.AddSeconds(基础数据.PersonsEnterIntervalTime))
                {
                    PersonsRepeatEntranceTime.AddOrUpdate(CardId, DateTime.Now, (key, oldValue) => DateTime.Now);
                    return true;
                }
            }
            
            return false;
        }
        /// <summary>
        /// 单日总入数量规则分析
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersonEnterCount(int CardId)
        {
            // True means the card has reached the limit, so a disabled rule reports "not over the
            // limit".
            if (!基础数据.是否启用总人数限制规则)
            {
                return false;
            }
            if (PersonEnterCountData.TryGetValue(CardId, out var info))
            {
                // Days == 0 means under 24 hours since info.Time, not the same calendar date. Time
                // 23:00 and now 08:00 the next day is still the same window.
                if ((DateTime.Now - info.Time).Days == 0)
                {
                    // This method only reads Count and resets it; it never raises it.
                    if (info.Count >= 基础数据.单日最高总人数)
                        return true;
                    else
                        return false;
                }
                else
                {
                    // After 24 hours the counter is replaced by a fresh one starting now with
                    // Count 0, and the card is allowed.
                    PersonEnterCountData.AddOrUpdate(CardId, new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 }, (key, oldValue) => new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 });
                }
            }
            else
            {
                // First sight of a card creates a zero counter and allows it.
                PersonEnterCountData.AddOrUpdate(CardId, new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 }, (key, oldValue) => new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 });
            }
            return false;
        }
        /// <summary>
        /// 单日总出数量规则分析
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersonExportCount(int CardId)
        {
            // Mirrors CheckPersonEnterCount for exits, with its own enable flag and table.
            if (!基础数据.是否启用人员出限制规则)
            {
                return false;
            }
            if (PersonExportCountData.TryGetValue(CardId, out var info))
            {
                if ((DateTime.Now - info.Time).Days == 0)
                {
                    // Exits are compared against the same 单日最高总人数 value as entries.
                    if (info.Count >= 基础数据.单日最高总人数)
                        return true;
                    else
                        return false;
                }
                else
                {
                    PersonExportCountData.AddOrUpdate(CardId, new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 }, (key, oldValue) => new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 });
                }
            }
            else
            {
                PersonExportCountData.AddOrUpdate(CardId, new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 }, (key, oldValue) => new PersonEnterCountInfo { CardId = CardId, Time = DateTime.Now, Count = 0 });
            }
            return false;
        }
        /// <summary>
        /// 定位波动过滤 返回是否过滤
        /// </summary>
        /// <param name="CardId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckFluctuationFiltering(int CardId, OnlinePeopleInfo OP)
        {
            // Returns true when the reading should be held back as drift and false when it is
            // accepted. With the flag off every reading counts as accepted.
            if (!OP.IsSetFluctuationFilter)//是否启用定位波动过滤
                return false;
            // Drift only accumulates while the card stays in the area of the last accepted
            // position and a location time exists.
            if (OP.LocationTime != null && OP.LocationArea == OP.Area)
            {
                DateTime old_utc = (DateTime)OP.LocationTime;
                DateTime new_utc = OP.ConnectTime;
                TimeSpan change_time = new_utc - old_utc;
                int interval_time = (int)change_time.TotalSeconds;
                // Change is only updated when more than four online cycles have passed since
                // LocationTime. With OnlineCycle 5, a 25 s gap updates it and a 15 s gap keeps the
                // previous Change.
                if (interval_time > 4 * OP.OnlineCycle)
                {
                    // A move under 0.1 from the accepted baseline clears the accumulated change.
                    if (OP.LocationTime == null || 官方方法.getfabsf(OP.DriftDistance - OP.LocationDeviation) < 0.1)
                    {
                        OP.Change = 0;
                        OP.LocationTime = new_utc;
                    }
                    else
                    {
                        // Larger moves add up, so small steps in one direction can pass the filter
                        // together.
                        OP.Change += OP.DriftDistance - OP.LocationDeviation;
                        OP.LocationTime = new_utc;
                    }
                }
            }
            else
            {
                // A new area, or no location time yet, starts the change fresh from the single
                // difference to the baseline.
                OP.Change = OP.DriftDistance - OP.LocationDeviation;
            }
            // With FilterValue 2 and baseline 10, DriftDistance 13 gives change 3, so the baseline
            // moves to 13 and false is returned. DriftDistance 11 gives change 1 and true.
            if(官方方法.getfabsf(OP.Change) > OP.FilterValue)
            {
                OP.LocationDeviation = OP.DriftDistance;
                OP.Change = 0;
                OP.LocationArea = OP.Area;
                return false;
            }
            else
            {
                OP.LocationArea = OP.Area;
                // The area is recorded even for a filtered reading, so the next call in this area
                // takes the accumulating branch.
                return true;
            }
        }
        /// <summary>
        /// 更新在线人员停留时间
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateOnlinePersonsStayTime()
        {
            foreach(var item in OnlinePeople)
            {
                // StayTime is in whole minutes since ConnectTime: 1 day 2 h 5 min 40 s gives 1440
                // + 120 + 5 = 1565.
                item.Value.StayTime = (DateTime.Now - item.Value.ConnectTime).Days * 1440 + (DateTime.Now - item.Value.ConnectTime).Hours * 60 + (DateTime.Now - item.Value.ConnectTime).Minutes;
                // Class type 0 means no class time limit, so the time-out flag is cleared.
                if(item.Value.StaffClassType == 0)
                {
                    item.Value.IsTimeOut = false;
                }
                else if (DateTime.Now >= item.Value.LastClassTime)
                {
                    // Only the first pass after LastClassTime acts. The flag then stays set, so
                    // the warning exit below is tried once per time-out.
                    if (!item.Value.IsTimeOut)
                    {
                        item.Value.IsTimeOut = true;
                        OnlinePeople.AddOrUpdate(item.Value.CardId, item.Value, (key, oldValue) => { oldValue.IsTimeOut = item.Value.IsTimeOut; return oldValue; });
                        // The time-out is reported as a warning exit at the stored area, device,
                        // distance and power, so PersonEntrance's exit branch decides whether an
                        // OUT record is written.
                        PersonEntrance(item.Key, OnlinePeople[item.Value.CardId].Area, OnlinePeople[item.Value.CardId].DeviceName, OnlinePeople[item.Value.CardId].DriftDistance, OnlinePeople[item.Value.CardId].Power, true, "00000000000000000000000000000000", false, false);
                    }
                }
            }
        }
        /// <summary>
        /// 手动关联入出
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="Area"></param>
        /// <param name="DeviceName"></param>
        /// <param name="Distance"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PersonEntranceManual(int CardId, string Area, string DeviceName, float Distance)
        {
            // A manual entry uses fixed power 100, no warning and no picture, and then goes
            // through the same filter, preheat and direction checks as a reported entry.
            PersonEntrance(CardId, Area, DeviceName, Distance, 100, false, string.Empty, true, false);
        }
        /// <summary>
        /// 最大定位数据处理
        /// </summary>
        /// <param name="Area"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private float MaxAreaLocation(string Area, float location)
        {
            // The first sub-device with the same area shifts the reading onto that device's range:
            // Distance 200, MinDistance 5 and location 12 give 207. Without a match the reading is
            // kept.
            if (SafeDistanceStatistics.VirtualStepDeviceDataInfoList.FirstOrDefault(e => e.Area == Area) is VirtualStepDeviceDataInfo VSD)
            {
                return VSD.Distance + (location - VSD.MinDistance);
            }
            return location;
        }
        /// <summary>
        /// 人员出入
        /// </summary>
        /// <param name="CardId">人员卡片编号</param>
        /// <param name="Area">区域</param>
        /// <param name="DeviceName">设备名</param>
        /// <param name="Distance">卡片距离</param>
        /// <param name="Power">卡片电量</param>
        /// <param name="Warning">距离报警</param>
        /// <param name="PictureUuid">图片Id</param>
        /// <param name="Entrance">入洞</param>
        /// <param name="Rule">自动</param>
        /// <param name="BaseId">基站编号</param>
        /// <param name="EnterType">入洞方式</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PersonEntrance(int CardId, string Area, string DeviceName, float Distance, byte Power, bool Warning, string PictureUuid, bool Entrance, bool Rule, int BaseId = 0, string EnterType = "定位")
        {
            // Cards unknown to PersonsList are logged and ignored, with no online entry created.
            if (!PersonsList.TryGetValue(CardId, out PersonsInfo persons_item))
            {
                mylog.Info($"人员出入,人员不存在 卡片编号：{CardId} 区域:{Area} 设备名:{DeviceName} 卡片距离:{Distance}");
                return;
            }
            // Everything below, including the stored Position and the record distance, uses the
            // mapped value.
            Distance = MaxAreaLocation(Area, Distance);
            // The position before this pass, for the equal-distance check below.
            float? LastPosition = OnlinePeople.TryGetValue(CardId, out var last) ? last.Position : null;
            if (OnlinePeople.ContainsKey(CardId))
            {
                if (OnlinePeople.TryGetValue(CardId, out var on))
                {
                    // In the same area, or on a first position, Change is reset. After an area
                    // change Change is the signed move, e.g. Position 50 and Distance 40 give -10.
                    if (on.Position == null | on.Area == Area)
                    {
                        on.Change = 0;
                        on.Position = Distance;
                    }
                    else
                    {
                        if (Distance < on.Position)
                        {
                            on.Change = Distance - (float)on.Position;
                            on.Position = Distance;
                        }
                        else
                        {
                            on.Change = Distance - (float)on.Position;
                            on.Position = Distance;
                        }
                    }
                }
            }
            // An unseen card gets an entry for the person. For a known card, Position is reset to
            // the mapped Distance.
            OnlinePeopleInfo OnlinePeopleInfo = OnlinePeople.AddOrUpdate(CardId, new OnlinePeopleInfo { CardId = CardId, Name = persons_item.Name, Branch = persons_item.Branch, Area = Area, Subdomain = persons_item.Subdomain, DeviceName = DeviceName, EnterTime = DateTime.Now }, (key, oldValue) =>
            {
                // For a card already online Position was set to Distance just above, so Change
                // comes out 0 here.
                oldValue.Change = Distance - (float)oldValue.Position;
                oldValue.Position = Distance;
                return oldValue;
            });
            mylog.Debug($"{persons_item.Name} 卡号:{CardId} {OnlinePeopleInfo.Change} = {Distance} - {OnlinePeopleInfo.Position}");
            // An unchanged position ends processing. A new card has no previous position and never
            // stops here.
            if (Distance == LastPosition)//直接距离相等
            {
                return;
            }
            else
            {
                // A result of false from the filter makes an entry stop here and an exit stop
                // unless the side test agrees with the stored direction. A true result lets both
                // continue.
                if (OnlinePeopleInfo.FilterValue != 0 | OnlinePeopleInfo.IsSetFluctuationFilter)
                {
                    if (!CheckFluctuationFiltering(CardId, OnlinePeopleInfo))
                    {
                        if (Entrance)
                        {
                            return;
                        }
                        else
                        {
                            // The side test compares Distance with DriftDistance, both less
                            // LocationDeviation. Distance 30 below 50 gives true, so the exit
                            // continues only when the stored Entrance is also true.
                            if (((Distance - OnlinePeopleInfo.LocationDeviation) < (OnlinePeopleInfo.DriftDistance - OnlinePeopleInfo.LocationDeviation)) != OnlinePeopleInfo.Entrance)
                            {
                                return;
                            }
                        }
                    }
                }

                // While a card is preheating nothing is recorded.
                if (OnlinePeopleInfo.IsPreheat)
                {
                    mylog.Info($"{persons_item.Name}预热中");
                    return;
                }

                // The warning and same-direction checks apply only when ConnectTime is older than
                // three online cycles (15 s with OnlineCycle 5). A fresher card goes straight to
                // the record.
                if (DateTime.Now > OnlinePeopleInfo.ConnectTime.AddSeconds(OnlinePeopleInfo.OnlineCycle * 3))
                {
                    if (Warning)
                    {
                        
                        if (!Entrance) // 离开
                        {
                            // The exit proceeds only when the stored Entrance is false and
                            // PositionEntrance matches whether Distance is at or below
                            // DriftDistance.
                            if (OnlinePeopleInfo.Entrance == Entrance & OnlinePeopleInfo.PositionEntrance == (Distance - OnlinePeopleInfo.LocationDeviation <= OnlinePeopleInfo.DriftDistance - OnlinePeopleInfo.LocationDeviation)) // 是否满足入出条件 并且 判断是否上一条记录为入
                            {
                                if (OnlinePeopleInfo.IsForceEnter)// 已经强制入记录 不允许记录出
                                    return;
                                // The exit is written at the stored drift distance, area and
                                // device, not the values passed in. Because PersonExport stores
                                // Entrance false, the same-direction check below then returns.
                                PersonExport(CardId, OnlinePeopleInfo.DriftDistance, OnlinePeopleInfo.Area, OnlinePeopleInfo.DeviceName, "00000000000000000000000000000000", true, false);
                            }
                        }
                        else
                        {
                            // A warned entry for a card flagged ExportAlarm gives a fault point
                            // record only, with no access record and no change of direction.
                            if (OnlinePeopleInfo.ExportAlarm)
                            {
                                PersonsPonitRecordData.Add(new PersonsPonitRecordData
                                {
                                    CardId = CardId,
                                    Area = OnlinePeopleInfo.Area,
                                    Name = persons_item.Name,
                                    Phone = persons_item.Phone,
                                    IdCard = persons_item.IdCard,
                                    Branch = persons_item.Branch,
                                    Device = OnlinePeopleInfo.DeviceName,
                                    Direction = Entrance ? "IN" : "OUT",
                                    WorkType = persons_item.Position,
                                    Time = OnlinePeopleInfo.ConnectTime,
                                    Type = ExeDapper.PersonsPoint_FAULT_WORK_TYPE,
                                    Picture = PictureUuid
                                });
                                mylog.Info($"{persons_item.Name} 卡片未超时进入危险区");
                                return;
                            }
                        }
                    }
                    // Once the connection is stale, a report in the direction already stored
                    // writes nothing.
                    if (OnlinePeopleInfo.Entrance == Entrance) // 是否满足入出条件
                    {
                        mylog.Info($"{persons_item.Name} 满足入出条件");
                        return;
                    }
                }
                // The record distance is relative to LocationDeviation, e.g. 120 with deviation 20
                // is recorded as 100.
                PersonsRecord(CardId, persons_item.Name, Distance - OnlinePeopleInfo.LocationDeviation, Area, persons_item.Subdomain, DeviceName, Entrance ? "IN" : "OUT", PictureUuid);
                // PersonsRecord already stores the direction on its full path. Setting it here
                // also covers its early returns.
                OnlinePeopleInfo.Entrance = Entrance;
                OnlinePeople.AddOrUpdate(CardId, OnlinePeopleInfo, (key, oldValue) => { oldValue.Entrance = Entrance; return oldValue; });
            }
        }


        /// <summary>
        /// 人员出入记录
        /// </summary>
        /// <param name="CardId">卡片编号</param>
        /// <param name="Name">名称</param>
        /// <param name="Distance">定位距离</param>
        /// <param name="Area">区域</param>
        /// <param name="Subdomain">子域</param>
        /// <param name="DeviceName">设备名</param>
        /// <param name="Direction">方向</param>
        /// <param name="PictureUuid">安全帽UUID编号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PersonsRecord(int CardId, string Name, float Distance, string Area, string Subdomain, string DeviceName, string Direction, string PictureUuid)
        {
            // The record goes into PersonsRecordData before its type and photo are set. Later
            // changes to accessRecord still show there, because the bag holds the same object.
            DateTime Time = DateTime.Now;
            // Time is taken once, so the 500 ms and 1 s offsets below are measured from the same
            // moment.
            PersonsRecordData accessRecord = new PersonsRecordData
            {
                CardId = CardId,
                Name = Name,
                Distance = Distance,
                Area = Area,
                Subdomain = Subdomain,
                DeviceName = DeviceName,
                Direction = Direction,
                Picture = PictureUuid,
                Time = Time
            };
            // The record is added to PersonsRecordData before any checks, so it stays there even
            // when a later step returns early.
            PersonsRecordData.Add(accessRecord);
            if (Name == "陌生人")
            {
                // The shared stranger picture data is cleared when it holds a size for another
                // picture id.
                if (StrangerFaceRecordPictrueApiDatas.Size != null & StrangerFaceRecordPictrueApiDatas.Uuid != PictureUuid)
                {
                    StrangerFaceRecordPictrueApiDatas._16x20Base64 = null;
                    StrangerFaceRecordPictrueApiDatas.Uuid = null;
                    StrangerFaceRecordPictrueApiDatas.Size = null;
                }

                // A stranger in a sub-device area is an alarm record with that device's subtunnel,
                // alarm distance and a distance from the device's minimum. Elsewhere it is a
                // no-alarm record with the raw distance.
                if (SafeDistanceStatistics.VirtualStepDeviceDataInfoList.FirstOrDefault(e => e.Area == Area) is VirtualStepDeviceDataInfo virtualstepData)
                {
                    accessRecord.Subtunnel = virtualstepData.Subtunnel;
                    accessRecord.Type = ExeDapper.PersonsRecord_StrangerAlarm_WORK_TYPE;
                    accessRecord.AlarmDistance = virtualstepData.AlarmDistance;
                    // Distance 35 with device MinDistance 5 gives MinDistance 30.
                    accessRecord.MinDistance = (Distance - virtualstepData.MinDistance);
                    if (PhotoContainer.GetPhotoByUuid(PictureUuid) is PhotoData StrangerPhoto)
                    {
                        // StrangerData is accessRecord itself, so the extra 500 ms also changes the
                        // record already in PersonsRecordData.
                        var StrangerData = accessRecord;
                        StrangerData.PicturesBase64 = StrangerPhoto.Base64;
                        accessRecord.PicturesBase64 = StrangerPhoto.Base64;
                        accessRecord.StrangerFaceRecordPictrueApiData = StrangerFaceRecordPictrueApiDatas;
                        StrangerData.Time = Time.AddMilliseconds(500);
                        // Only strangers in an alarm area with a found photo reach
                        // PersonsRecordData5.
                        PersonsRecordData5.Enqueue(StrangerData);
                    }
                    else
                    {
                        mylog.Info($"陌生人未拍摄到 图片无法新增");
                    }
                }
                else
                {
                    accessRecord.Type = ExeDapper.PersonsRecord_StrangerNoAlarm_WORK_TYPE;
                    accessRecord.MinDistance = Distance;
                    if (PhotoContainer.GetPhotoByUuid(PictureUuid) is PhotoData StrangerPhoto)
                    {
                        accessRecord.PicturesBase64 = StrangerPhoto.Base64;
                    }
                    else
                    {
                        mylog.Info($"陌生人未拍摄到 图片无法新增");
                    }
                }
                // Strangers never reach the card checks, the platform list, recharge or direction
                // handling.
                return;
            }

            // Known people must be both registered and online, or the record stays only in
            // PersonsRecordData.
            if (PersonsList.TryGetValue(CardId, out PersonsInfo persons_item))
            {

            }
            else
            {
                mylog.Info($"PersonsRecord-->人员列表不存在 卡片号：{CardId}");
                return;
            }
            if (OnlinePeople.TryGetValue(CardId, out OnlinePeopleInfo OnlinePeopleInfo))
            {
                // Type briefly holds the card's SafeCasqueCode, which the switches below turn into
                // record types. Codes other than 0, 1 and 2 are kept as they are.
                accessRecord.Type = OnlinePeopleInfo.SafeCasqueCode;
                accessRecord.ConnectTime = OnlinePeopleInfo.ConnectTime;
            }
            else
            {
                mylog.Info($"PersonsRecord-->在线人员列表不存在 卡片号：{CardId}");
                return;
            }

            //正常记录
            if (SafeDistanceStatistics.VirtualStepDeviceDataInfoList.FirstOrDefault(e => e.Area == Area) is VirtualStepDeviceDataInfo vsdData)
            {
                // Inside a sub-device area, code 1 becomes an alarm record. The alarm and minimum
                // distances come from that device.
                accessRecord.Subtunnel = vsdData.Subtunnel;
                switch (accessRecord.Type)
                {
                    case 0:
                        accessRecord.Type = ExeDapper.PersonsRecord_NoSafeCasque_WORK_TYPE;
                        break;
                    case 1:
                        accessRecord.Type = ExeDapper.PersonsRecord_SafeAlarm_WORK_TYPE;
                        break;
                    case 2:
                        accessRecord.Type = ExeDapper.PersonsRecord_SafeNoAlarm_WORK_TYPE;
                        break;
                }
                accessRecord.AlarmDistance = vsdData.AlarmDistance;
                accessRecord.MinDistance = (Distance - vsdData.MinDistance);
            }
            else
            {
                // Outside any sub-device area, codes 1 and 2 both become the no-alarm type and the
                // raw distance is kept.
                switch (accessRecord.Type)
                {
                    case 0:
                        accessRecord.Type = ExeDapper.PersonsRecord_NoSafeCasque_WORK_TYPE;
                        break;
                    case 1:
                        accessRecord.Type = ExeDapper.PersonsRecord_SafeNoAlarm_WORK_TYPE;
                        break;
                    case 2:
                        accessRecord.Type = ExeDapper.PersonsRecord_SafeNoAlarm_WORK_TYPE;
                        break;
                }
                accessRecord.MinDistance = Distance;
            }
            // Photos are only attached once ConnectTime is older than three online cycles. A
            // fresher card skips the photo and goes on to recharge and direction handling.
            if (DateTime.Now > OnlinePeopleInfo.ConnectTime.AddSeconds(OnlinePeopleInfo.OnlineCycle * 3))
            {
                // Unless PictureUuid passes the literal check and matches
                // FaceRecordPictrueApiDatas.Uuid, the method returns here. The record then stays
                // only in PersonsRecordData, with no recharge and no direction update.
                if (PictureUuid != "00000000000000000000000000000000" & FaceRecordPictrueApiDatas.Uuid == PictureUuid)
                {
                    // Photo lookup needs a non-null 32-character id; other ids are only logged and
                    // processing continues.
                    if (PictureUuid != null && PictureUuid.Length == 32)
                    {
                        if (PhotoContainer.GetPhotoByUuid(PictureUuid) is PhotoData BigPhoto)
                        {
                            var bigData = accessRecord;
                            bigData.PicturesBase64 = BigPhoto.Base64;
                            accessRecord.PicturesBase64 = BigPhoto.Base64;
                            accessRecord.FaceRecordPictrueApiData = FaceRecordPictrueApiDatas;
                            // As with strangers, bigData is accessRecord, so the time shift applies to
                            // every list that holds the record.
                            bigData.Time = Time.AddMilliseconds(500);
                            // bigData is the same object as accessRecord, so the record queued
                            // here carries the photo and the time moved by 500 ms.
                            PersonsRecordData5.Enqueue(bigData);
                        }
                        else
                        {
                            mylog.Info($"大图未拍摄到 图片无法新增");
                        }
                    }
                    else
                    {
                        mylog.Debug($"该人员未拍摄 roadname：" + OnlinePeopleInfo.Subdomain + " name:" + OnlinePeopleInfo.Name);
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                mylog.Info($"PersonsRecord-->连接延时大于3倍时间未新增图片 卡片号：{CardId}");
            }

            //餐卡消费
            if (accessRecord.Type != ExeDapper.PersonsRecord_StrangerAlarm_WORK_TYPE & persons_item.Wno != null)
            {
                // Recharge is requested only for people with a Wno and with the fixed type 0. A
                // failed request is logged and does not stop the record.
                int PersonDataType = 0;
                if (!满卡机.Recharge(persons_item.Wno, PersonDataType))
                {
                    mylog.Info($"充值失败 卡片号：{persons_item.Wno} type{PersonDataType}");
                }
                else
                {
                    mylog.Info($"充值请求发送：卡片号：{persons_item.Wno} type{PersonDataType}");
                }
            }

            // Only records that passed every check above reach the platform list.
            PlatfromPersonsRecordData.Add(accessRecord);
            // Once LastClassTime has passed, the class limit is dropped and the time-out flag
            // cleared, so UpdateOnlinePersonsStayTime stops treating the card as timed out.
            if (OnlinePeopleInfo.StaffClassType != 0 && DateTime.Now >= OnlinePeopleInfo.LastClassTime)
            {
                mylog.Info($"人员超龄 name {OnlinePeopleInfo.Name} CardId:{CardId}");
                OnlinePeopleInfo.StaffClassType = 0;
                OnlinePeopleInfo.IsTimeOut = false;
                OnlinePeople.AddOrUpdate(OnlinePeopleInfo.CardId, OnlinePeopleInfo, (key, oldValue) =>
                {
                    oldValue.StaffClassType = OnlinePeopleInfo.StaffClassType;
                    oldValue.IsTimeOut = OnlinePeopleInfo.IsTimeOut;
                    return oldValue;
                });
            }

            // A forced entry stops here, before the stored direction is changed.
            if (OnlinePeopleInfo.ForceEntry) // 已经强制入记录 不允许记录出
                return;

            // Compares the old Entrance with the new one while storing the new one. Stored true
            // with "IN" returns; stored true with "OUT" stores false and continues.
            if (OnlinePeopleInfo.Entrance == (OnlinePeopleInfo.Entrance = Direction == "IN"))
                return;
           
            // Only alarm and no-helmet records, and only on a change of direction, make a point
            // record.
            if (accessRecord.Type != ExeDapper.PersonsRecord_SafeAlarm_WORK_TYPE & accessRecord.Type != ExeDapper.PersonsRecord_NoSafeCasque_WORK_TYPE)
                return;

            // The point record is a copy dated 1 s after the access record, so the two can be told
            // apart by time.
            var PointData = new PersonsPonitRecordData(accessRecord);
            PointData.Time = Time.AddSeconds(1);
            PersonsPonitRecordData.Add(PointData);
            return;
        }
        /// <summary>
        /// 人员出入记录
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="Distance"></param>
        /// <param name="Area"></param>
        /// <param name="DeviceName"></param>
        /// <param name="PictureUuid"></param>
        /// <param name="Export"></param>
        /// <param name="Rule"></param>
        /// <param name="ExportType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PersonExport(int CardId, float Distance, string Area, string DeviceName, string PictureUuid, bool Export, bool Rule, string ExportType = "定位")
        {
            // Export true writes "OUT" and sets Entrance false. An unseen card is registered as
            // online with an entry for the person. The distance is recorded relative to LocationDeviation.
            if (!PersonsList.TryGetValue(CardId, out PersonsInfo persons_item))
            {
                mylog.Info($"人员出入,人员不存在 卡片编号：{CardId} 区域:{Area} 设备名:{DeviceName} 卡片距离:{Distance}");
                return;
            }
            // A card not yet online gets a new entry; otherwise Change is the move from the last
            // position, or 0 when there was none.
            var OP = OnlinePeople.AddOrUpdate(CardId, new OnlinePeopleInfo { CardId = CardId, Name = persons_item.Name, Branch = persons_item.Branch, Area = Area, Subdomain = persons_item.Subdomain, DeviceName = DeviceName, EnterTime = DateTime.Now }, (key, oldValue) =>
            {
                oldValue.Change = Distance - (oldValue.Position ?? Distance);
                oldValue.Position = Distance;
                return oldValue;
            });
            // Export true writes "OUT". The distance is taken relative to the stored
            // LocationDeviation.
            PersonsRecord(CardId, persons_item.Name, Distance - OP.LocationDeviation, Area, persons_item.Subdomain, DeviceName, Export ? "OUT" : "IN", PictureUuid);
            OP.Entrance = !Export;
            OnlinePeople.AddOrUpdate(CardId, OP, (key, oldValue) => { oldValue.Entrance = !Export; return oldValue; });
        }
        /// <summary>
        /// 记录最近人员
        /// </summary>
        /// <param name="CardId">卡片编号</param>
        /// <param name="area">设备区域</param>
        /// <param name="devname">设备名称</param>
        /// <param name="picture">图片UUID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetRecentlyRecord(int CardId, string area, string devname, string picture)
        {
            if (PhotoContainer.GetPhotoByUuid(picture) is PhotoData BigPhoto)
            {
                // The name is read through the indexer, so a card missing from PersonsList throws
                // instead of returning false. Status is always "IN".
                PushRecentlyRecord pRR = new PushRecentlyRecord
                {
                    name = PersonsList[CardId].Name,
                    cardId = CardId,
                    time = DateTime.Now,
                    status = "IN",
                    device = devname,
                    picture = BigPhoto.Base64
                };
                webSocketServer.SetWebSocketRecently(pRR);
                return true;
            }
            else
            {
                mylog.Info($"Set Recently Record 大图未拍摄到 图片无法新增");
                return false;
            }
        }
        /// <summary>
        /// 发送陌生人最近记录
        /// </summary>
        /// <param name="area"></param>
        /// <param name="devname"></param>
        /// <param name="picture"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetStrangerRecentlyRecord(string area, string devname, string picture)
        {
            // Same push as SetRecentlyRecord with the fixed name and no card id. Without a found
            // photo nothing is pushed.
            if (PhotoContainer.GetPhotoByUuid(picture) is PhotoData BigPhoto)
            {
                PushRecentlyRecord pRR = new PushRecentlyRecord
                {
                    name = "陌生人",
                    time = DateTime.Now,
                    status = "IN",
                    device = devname,
                    picture = BigPhoto.Base64
                };
                webSocketServer.SetWebSocketRecently(pRR);
                return true;
            }
            else
            {
                mylog.Info($"Set Stranger Recently Record 大图未拍摄到 图片无法新增");
                return false;
            }
        }
        /// <summary>
        /// 设置人员签到
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetPersonSignIn(int CardId)
        {
            // Only people whose State is "在岗" can be signed in; unknown cards return false.
            if (PersonsList.TryGetValue(CardId, out var info) && info.State == "在岗")
            {
                // Success needs ExeDapper.AddSignInRecord to return exactly 1; only then is the
                // change event raised with the value 1.
                if (ExeDapper.AddSignInRecord(CardId) == 1)
                {
                    PushPersonsInfoChangeEvent?.Invoke(new CustomerBackInfo
                    {
                        name = info.Name,
                        cardId = CardId,
                        alarm = "签到数量",
                        area = "",
                        idCard = info.IdCard
                    }, 1);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 重置人员签到
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ResetPersonSignIn()
        {
            // Signs in again everyone "在岗"; stops at the first of them whose sign-in fails, and
            // the method returns false.
            if (ExeDapper.ResetSignInRecord() == 1)
            {
                // Sign-ins already made before a failure stay in place.
                foreach(var item in PersonsList)
                {
                    if(item.Value.State == "在岗" && !SetPersonSignIn(item.Key))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 人员超时强制下班
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PersonsTimeOutExit()
        {
            // UpdateOnlinePersonsStayTime flags the time-out and raises a warning exit, which the
            // entry rules may hold back; with the settings' AutoExit on, anyone flagged and still
            // inside is taken out at the stored area and distance.
            if (!new ConfigSettingModel().GetConfigSetting(out WebConfig WebConfig, out _) || !WebConfig.PersonsTimeOut.AutoExit)
                return;
            foreach (var item in OnlinePeople)
            {
                // Only timed-out people still marked inside are taken out. PersonExport stores
                // Entrance false, so the next call skips them.
                if (item.Value.IsTimeOut && item.Value.Entrance)
                {
                    PersonExport(item.Key, item.Value.DriftDistance, item.Value.Area, item.Value.DeviceName, "00000000000000000000000000000000", true, false);
                }
            }
        }
        /// <summary>
        /// 查询在线人员列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<OnlinePeopleInfo> QueryPersonsList()
        {
            // Returns a new list each call, filled from a snapshot walk of OnlinePeople.
            List<OnlinePeopleInfo> data = new List<OnlinePeopleInfo>();
            foreach (var op in OnlinePeople)
            {
                data.Add(op.Value);
            }
            return data;
        }
        /// <summary>
        /// 检查人员是否存在 
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="PersonsInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersonExists(int CardId, out PersonsInfo PersonsInfo)
        {
            if (PersonsList.TryGetValue(CardId, out var info))
            {
                PersonsInfo = info;
                return true;
            }
            else
            {
                PersonsInfo = null;
                return false;
            }
        }
        /// <summary>
        /// 检测人员是否在线
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersonOnline(int CardId)
        {
            return OnlinePeople.TryGetValue(CardId,out _);
        }
        /// <summary>
        /// 检测人员是否在线，且未超时
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersonOnline(int CardId, out OnlinePeopleInfo data)
        {
            if (OnlinePeople.TryGetValue(CardId, out data))
            {
                // Unlike the overload above, a card silent for three heartbeat cycles counts as
                // offline and data is set to null. With HeartbeatCycle 10 that is after 30 s.
                if (DateTime.Now > data.ConnectTime.AddSeconds(data.HeartbeatCycle * 3))
                {
                    data = null;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 通过姓名获取卡号
        /// </summary>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int NameGetCardId(string name)
        {
            // Returns the first match in dictionary order, so with duplicate names the card
            // returned is not fixed; 0 means no match.
            return PersonsList.Values.FirstOrDefault(e => e.Name == name)?.CardId ?? 0;
        }
        /// <summary>
        /// 查询考勤记录
        /// </summary>
        /// <param name="Branch"></param>
        /// <param name="Position"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetPersonsAttendanceRecode(string Branch, string Position, string StartTime, string EndTime, out List<AttendanceRecordInfo> ard, out string ErrMessage)
        {
            return ExeDapper.GetPersonsAttendanceRecode(Branch, Position, StartTime, EndTime, out ard, out ErrMessage);
        }
        /// <summary>
        /// 按区域和子域统计在线人员数量
        /// </summary>
        /// <param name="Area"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetAreaSubdomainPersonsCount(string Area, string Subdomain)
        {
            int count = 0;
            foreach(var item in OnlinePeople.Values)
            {
                // Both area and subdomain must match exactly.
                if(item.Area == Area & item.Subdomain == Subdomain)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 获取人员pos 
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PersonsCarCount GetPersonCarCount()
        {
            // CloseCount counts a card whose State or PositionState equals "关机". LowPowerCount
            // counts the state 3 set by CheckPower.
            return new PersonsCarCount {
                AllCount = OnlinePeople.Count,
                RunCount = OnlinePeople.Count(e => { return e.Value.State == "开机运行"; }),
                PrepareCount = OnlinePeople.Count(e => { return e.Value.State == "待机"; }),
                SignCount = OnlinePeople.Count(e => { return e.Value.ExportState; }),
                CloseCount = OnlinePeople.Count(e => { return e.Value.State == "关机" || e.Value.PositionState == "关机"; }),
                LowPowerCount = OnlinePeople.Count(e => { return e.Value.OnlineState == 3; })
            };
        }
        /// <summary>
        /// 查询人员信息检查是否存在
        /// </summary>
        /// <param name="wno"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersons(string wno)
        {
            // A null wno matches any person whose Wno is null.
            return PersonsList.Values.Any(e => e.Wno == wno);
        }
        /// <summary>
        /// 查询人员信息返回卡号
        /// </summary>
        /// <param name="wno"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCardId(string wno)
        {
            // Returns 0 when no person has this wno, or the first match when several do.
            return PersonsList.Values.FirstOrDefault(e => e.Wno == wno)?.CardId ?? 0;
        }
        /// <summary>
        /// 查询人员身份证号
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIdCard(int CardId)
        {
            return PersonsList.TryGetValue(CardId, out var info) ? info.IdCard : null;
        }
        /// <summary>
        /// 查询人员联系方式
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPhone(int CardId)
        {
            return PersonsList.TryGetValue(CardId, out var info) ? info.Phone : null;
        }
        /// <summary>
        /// 查询人员班组
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBranch(int CardId)
        {
            return PersonsList.TryGetValue(CardId, out var info) ? info.Branch : null;
        }
        /// <summary>
        /// 查询人员职务
        /// </summary>
        /// <param name="CardId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPosition(int CardId)
        {
            return PersonsList.TryGetValue(CardId, out var info) ? info.Position : null;
        }
        /// <summary>
        /// 修改人员信息 人员下岗会清除签到记录
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PersonsInfoChange(PersonsInfo data)
        {
            // The event is raised only when 常量.推送人员状态变化信息 is false.
            if (!常量.推送人员状态变化信息)
            {
                PushPersonsInfoChangeEvent?.Invoke(new CustomerBackInfo
                {
                    name = data.Name,
                    cardId = data.CardId,
                    alarm = "人员状态",
                    area = data.State,
                    idCard = data.IdCard
                }, 1);
            }
            if (OnlinePeople.TryGetValue(data.CardId, out var OP))
            {
                // Any one of the three conditions lowers OfflineCompletedTime by 20, and each call
                // lowers it again.
                if (data.State != "在岗" | data.StaffClassType == 0 | data.EmergencyTime < 1) // 下岗 或 人员不需要紧急时间
                {
                    mylog.Info($"PersonsStatistics PersonsInfoChange 在线人员下岗 减20分钟 {data.Name} {data.State}");
                    OP.OfflineCompletedTime -= 20;
                    OnlinePeople.AddOrUpdate(data.CardId, OP, (key, oldValue) => { oldValue.OfflineCompletedTime = OP.OfflineCompletedTime; return oldValue; });
                }
            }
            // Either leave state removes the person's sign-in record in the database, and the
            // method returns true in every case.
            if (data.State == "下岗" | data.State == "已下岗")
            {
                ExeDapper.DelSignInRecord(data.CardId);
            }
           
            return true;
        }
    }
}
