/*
 * Holds two in-memory lists loaded from the database: the work-section list and the sub-device
 * list that PersonsStatistics reads for area mapping and record fields. Init fills both through
 * ExeDapper.SubnauticSearch, and Update builds a lookup query and an insert statement for one
 * alarm-state entry and hands both to ExeDapper.
 */
using log4net;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DataProcessing;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 作业区数据容器
    /// </summary>
    public static class SafeDistanceStatistics
    {
        /// <summary>
        /// 作业区数据列表
        /// </summary>
        public static List<SafeDistanceSectionDataInfo> SafeDistanceSectionList = new List<SafeDistanceSectionDataInfo>();
        /// <summary>
        /// 子系统设备数据列表
        /// </summary>
        public static List<VirtualStepDeviceDataInfo> VirtualStepDeviceDataInfoList = new List<VirtualStepDeviceDataInfo>();
        /// <summary>
        /// 作业区统计初始化
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Init()
        {
            // Without the database flag both lists stay as they were and Init returns false.
            if (!基础数据.数据库是否可用)
                return false;
            // The lists are passed by ref, so the search can fill or replace the shared fields.
            // The &= form still runs the second search when the first fails.
            bool b = ExeDapper.SubnauticSearch(ref VirtualStepDeviceDataInfoList, 0);
            b &= ExeDapper.SubnauticSearch(ref SafeDistanceSectionList, 1);
            mylog.Info($"SafeDistanceStatistics Init done :{b} Subnauticcount:{VirtualStepDeviceDataInfoList.Count} SafeDistance count:{SafeDistanceSectionList.Count}");
            return b;
        }
        /// <summary>
        /// 更新作业区报警状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Update(int id,float distance)
        {
            string UpdateSubnauticString, InsertIntoSubnauticString;
            // The query selects the row of the warning-level table with this id whose MinDistance
            // to MaxDistance range contains distance. id and distance are written into the SQL
            // text.
            UpdateSubnauticString = "select  id,AlarmDistance,State,SubtunnelName from " + ExeDapper.SAFETY_WARNING_LEVEL_TABLE + " where " + distance + " between " + ExeDapper.SAFETY_WARNING_LEVEL_TABLE + ".MinDistance and " + ExeDapper.SAFETY_WARNING_LEVEL_TABLE + ".MaxDistance and " + ExeDapper.SAFETY_WARNING_LEVEL_TABLE + ".id = " + id;
            // The insert uses fixed literal values with the id stored in SubtunnelName.
            InsertIntoSubnauticString = "insert into " + ExeDapper.SAFETY_WARNING_LEVEL_TABLE + " (Area,MinDistance,MaxDistance,AlarmDistance,State,SubtunnelName) values('QYZ_5','0','100','90','已未全开','" + id + "')";
            return ExeDapper.DapCheckStateSearch(UpdateSubnauticString, InsertIntoSubnauticString);
        }
    }
}
