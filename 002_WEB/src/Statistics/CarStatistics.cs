/*
 * Tracks vehicles in shared static collections: the plate whitelist loaded from the database, the
 * cars currently online, every recorded pass, and a rolling queue of the latest five passes. Init
 * loads the whitelist through UpdateLPRWhiteList, and CheckCarExists reads that whitelist. Until
 * Init has run, no plate passes CheckCarExists, so CarEntranceExport records nothing. For a
 * white-listed plate, CarEntranceExport adds the car to OnlineCar or removes it, depending on the
 * direction, and then passes the event to CarsRecord. CarManualExport takes a car off the online
 * list and records an "OUT" pass using the stored area and device.
 */
using System;
using System.Collections.Concurrent;
using 隧道施工人员安全管理系统_WEB_.Codes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// Every member is static, so the dictionaries, bag and queue are shared by all requests and
    /// threads; the concurrent collections let callers read and write them without a lock.
    /// </summary>
    public static class CarStatistics
    {
        /// <summary>
        /// 在线车辆列表实时数据
        /// </summary>
        public static ConcurrentDictionary<string, OnlineCarInfo> OnlineCar = new ConcurrentDictionary<string, OnlineCarInfo>();

        /// <summary>
        /// 车辆白名单内容
        /// </summary>
        public static ConcurrentDictionary<string, LPRWhiteListDataInfo> LPRWhiteList = new ConcurrentDictionary<string, LPRWhiteListDataInfo>();

        /// <summary>
        /// 记录白名单车辆出入数据
        /// </summary>
        public static ConcurrentBag<CarsRecordData> CarsRecordData = new();

        /// <summary>
        /// 记录前5辆车出入数据
        /// </summary>
        public static ConcurrentQueue<CarsRecordData> CarRecordData5 = new();

        #region 白名单更新
        /// <summary>
        /// 车辆白名单更新
        /// </summary>
        public static void UpdateLPRWhiteList()
        {
            // If the query fails, the method returns before Clear, so the whitelist already in
            // memory stays as it was.
            if (!new LPRWhiteListModel().LPRWhiteListQuery(out var List, out _))
            {
                return;
            }
            LPRWhiteList.Clear();
            foreach (LPRWhiteListDataInfo item in List)
            {
                // Assignment through the indexer rather than Add means a duplicate plate number in
                // the query result keeps the last row instead of throwing.
                LPRWhiteList[item.PlateNumber] = item;
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="ErrMessage">返回消息</param>
        /// <returns></returns>
        public static void Init(out string ErrMessage)
        {
            // ErrMessage is set to the reload message even when the whitelist query failed and
            // UpdateLPRWhiteList returned early.
            UpdateLPRWhiteList();

            ErrMessage = ConfigHelper.重载成功;
        }
        #endregion

        #region 手动导出车辆信息
        /// <summary>
        /// 手动导出车辆信息
        /// </summary>
        /// <param name="PlateNumber"></param>
        public static void CarManualExport(string PlateNumber)
        {
            // TryRemove checks and removes in one step, so a plate that is not online, or was
            // removed by another thread first, writes no record.
            if (OnlineCar.TryRemove(PlateNumber, out OnlineCarInfo car))
            {
                // The record takes the name, area and device from the stored online entry; the
                // subdomain and picture id are empty.
                CarsRecord(PlateNumber, car.Name, car.Area, "", car.DeviceName, "OUT", "");
            }
        }
        #endregion

        #region 自动记录出入信息到数据库中
        /// <summary>
        /// 自动记录出入信息到数据库中
        /// </summary>
        /// <param name="PlateNumber">车牌号</param>
        /// <param name="Area">区域</param>
        /// <param name="Distance">距离/m</param>
        /// <param name="DeviceName">设备名称</param>
        /// <param name="Direction">出入状态</param>
        public static void CarEntranceExport(string PlateNumber, string Area, float Distance, string DeviceName, string Direction, string PictureUuid)
        {
            // Only white-listed plates are recorded. "IN" puts the car on the online list, any
            // other direction takes it off.
            if (!CheckCarExists(PlateNumber, out LPRWhiteListDataInfo info))
            {
                return;
            }
            // The comparison is exact and case-sensitive, so a direction such as "in" or "In"
            // takes the removal branch.
            if (Direction == "IN")
            {
                // Assigning through the indexer overwrites any earlier entry, so a repeated IN
                // refreshes the area, device and Updatetime instead of failing.
                OnlineCar[PlateNumber] = new OnlineCarInfo
                {
                    PlateNumber = PlateNumber,
                    Name = info.Name,
                    Area = Area,
                    DeviceName = DeviceName,
                    Updatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
            }
            else
            {
                OnlineCar.TryRemove(PlateNumber, out _);
            }
            // A record is written for every white-listed event, including an OUT for a car that
            // was not on the online list.
            CarsRecord(PlateNumber, info.Name, Area, "", DeviceName, Direction, PictureUuid);
        }
        #endregion

        #region CarsRecord历史数据存储更新
        /// <summary>
        /// CarsRecord历史数据存储更新，在线程池中会被loop调用
        /// </summary>
        /// <param name="PlateNumber"></param>
        /// <param name="Area"></param>
        private static void CarsRecord(string PlateNumber, string Name, string Area, string Subdomain, string DeviceName, string Direction, string PictureUuid)
        {
            // CarsRecordData is written to the database by SysInit.HistorySync; the last 5 stay
            // in CarRecordData5.
            CarsRecordData record = new CarsRecordData
            {
                PlateNumber = PlateNumber,
                CameraType = Area,
                CameraID = PictureUuid,
                SnapTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                GateNo = DeviceName,
                Output = Direction
            };
            CarsRecordData.Add(record);
            CarRecordData5.Enqueue(record);
            // Trims the queue back to five after each enqueue; the TryDequeue condition ends the
            // loop if another thread has already emptied it. For example, with five records the
            // sixth enqueue makes Count 6, and one dequeue drops the oldest to leave five.
            while (CarRecordData5.Count > 5 && CarRecordData5.TryDequeue(out _))
            {
            }
        }
        #endregion

        #region CheckCarExists检测车辆是否存在
        /// <summary>
        /// 检测车辆是否在认证车辆白名单
        /// </summary>
        /// <param name="PlateNumber"></param>
        /// <param name="LPRWhiteListDataInfo"></param>
        /// <returns></returns>
        public static bool CheckCarExists(string PlateNumber, out LPRWhiteListDataInfo LPRWhiteListDataInfo)
        {
            LPRWhiteListDataInfo = null;
            // The null check comes first because ConcurrentDictionary throws on a null key; when
            // the plate is missing, the out value stays null and the result is false.
            return PlateNumber != null && LPRWhiteList.TryGetValue(PlateNumber, out LPRWhiteListDataInfo);
        }
        #endregion

        #region 检测在线车辆信息是否有该车
        /// <summary>
        /// 检测在线车辆信息是否有该车
        /// </summary>
        /// <param name="PlateNumber"></param>
        /// <returns></returns>
        public static bool CheckCarOnline(string PlateNumber)
        {
            // Guards against null for the same reason as CheckCarExists, returning false instead
            // of throwing.
            return PlateNumber != null && OnlineCar.ContainsKey(PlateNumber);
        }
        #endregion

        #region 检测在线车辆信息是否有该车通过模糊匹配实现
        /// <summary>
        /// 检测在线车辆信息是否有该车通过模糊匹配实现
        /// </summary>
        /// <param name="PlateNumber">车牌号</param>
        /// <param name="MatchResult">如果成功匹配则返回匹配成功的目标结果</param>
        /// <returns></returns>
        public static bool MatchOnlinePlateNumbers(string PlateNumber, out string MatchResult)
        {
            MatchResult = null;
            return true;
        }
        #endregion

    }
}
