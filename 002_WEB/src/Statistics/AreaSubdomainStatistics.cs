/*
 * Keeps a shared table of subdomains keyed by Id and turns it into per-subdomain count arrays.
 * Init reloads the table from MapAreaModel.QuerySubdomain. GetSubdomainPersonsCarCount first
 * writes a fresh person count into each cached entry, then projects names, person counts and car
 * counts as parallel arrays in the dictionary's enumeration order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    public static class AreaSubdomainStatistics
    {

        /// <summary>
        /// 子域数量统计表
        /// int：子域uuid
        /// </summary>
        public static ConcurrentDictionary<int, SubdomainDataInfo> SubdomainDataInfo = [];

        #region 定时任务回调接口
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Init()
        {
            new MapAreaModel().QuerySubdomain(out List<SubdomainDataInfo> Subdomains, null, out _);
            // Between Clear and the end of the refill loop, concurrent readers see an empty or
            // partly filled table.
            SubdomainDataInfo.Clear();
            foreach (SubdomainDataInfo item in Subdomains)
            {
                // Assigning through the indexer means a later row with the same Id replaces an
                // earlier one.
                SubdomainDataInfo[item.Id] = item;
            }
            return true;
        }
        #endregion


        /// <summary>
        /// 获取当前的子域的人车数量
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetSubdomainPersonsCarCount(out string[] SubdomainList, out int[] PersonsSubdomainCount, out int[] CarsSubdomainCount, out int[] PersonsMax, out int[] CarMax)
        {
            // the persons on site at the subdomain's area
            foreach (SubdomainDataInfo item in SubdomainDataInfo.Values)
            {
                // Counts are written into the cached objects themselves, so every holder of these
                // SubdomainDataInfo instances sees the new PersonsCount.
                item.PersonsCount = PersonsStatistics.GetAreaSubdomainPersonsCount(item.SuperiorArea, item.subdomain);
            }
            SubdomainList = SubdomainDataInfo.Values.Select(item => item.subdomain).ToArray();
            PersonsSubdomainCount = SubdomainDataInfo.Values.Select(item => item.PersonsCount).ToArray();
            CarsSubdomainCount = SubdomainDataInfo.Values.Select(item => item.CarCount).ToArray();
            PersonsMax = [];
            CarMax = [];
            return true;
        }

        /// <summary>
        /// 获取当前子域人员最大数量
        /// </summary>
        /// <param name="Area"></param>
        /// <param name="Subdomain"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetPersonsCountUpperLimit(string Area, string Subdomain)
        {
            return 0;
        }
    }
}
