/*
 * Keeps the safe-distance sections in a static list: Init reloads them from WebDB, and Update
 * changes one section's distance in memory and writes it back.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Server;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    public static class SafeDistanceStatistics
    {
        public static List<SafeDistanceSectionDataInfo> SafeDistanceSectionList = new();

        public static bool Init()
        {
            // Cleared first. A failed query leaves the list empty and Init returns false.
            SafeDistanceSectionList.Clear();
            if (WebDB.QuerySafeDistanceSection_Each(out IEnumerable<SafeDistanceSectionDataInfo> l, out string e))
                foreach (SafeDistanceSectionDataInfo item in l)
                    SafeDistanceSectionList.Add(item);
            else
                return false;
            return true;
        }

        /// <summary>
        /// An unknown id returns false. The new distance is set on the listed object before the
        /// database write, so a failed write returns false but leaves the changed distance in
        /// memory.
        /// </summary>
        public static bool Update(int id, float distance)
        {
            if (SafeDistanceSectionList.FirstOrDefault(l => l.ID == id) is { } info)
            {
                info.Distance = distance;
                if (WebDB.UpdateSafeDistanceSection(info, out string e))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
