/*
 * Collects angle-of-arrival readings for each tag id and turns them into an x/y position.
 * AddTagData appends each reading to that tag's queue in TagData, then asks TryCalculatePosition
 * to solve it. TryCalculatePosition builds base coordinates, RSSI-based quality scores, distances
 * and angles from the queue and passes them to PositionSolver. When a tag's queue reaches ten
 * readings it is dropped from TagData, so the next reading for that tag starts a fresh queue.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Device.AoaDevice;

namespace 隧道施工人员安全管理系统_WEB_.Device.AoaDevice
{
    public static class AoaDataAnalysis
    {
        public static ConcurrentDictionary<int, AreaInfo> Area = new ConcurrentDictionary<int, AreaInfo>();
        public static ConcurrentDictionary<int, ConcurrentQueue<LocationInfo>> TagData = new ConcurrentDictionary<int, ConcurrentQueue<LocationInfo>>();

        public static bool AddTagData(int id, ushort baseId, ushort distance, ushort angle, byte fom, sbyte rssi)
        {
            var value = TagData.GetOrAdd(id, _ => new ConcurrentQueue<LocationInfo>());
            value.Enqueue(new LocationInfo(baseId, distance, angle, fom, rssi));
            // At ten readings the queue is removed from TagData, but value still points to it, so
            // this call solves with all ten readings before the tag restarts empty. If TryRemove
            // fails, value is set to null and TryCalculatePosition returns false.
            if (value.Count >= 10)
            {
                TagData.TryRemove(id, out value);
            }
            if (TryCalculatePosition(value, out PositionResult result))
            {
                LogHelper.Info($"标识卡ID：{id}标识卡按照坐标序列依次出现在基站{baseId}的距离：{distance},角度：{angle},时间：{value.Last().Time},fom:{fom},场强：{rssi},解算坐标：x:{result.X} Y：{result.Y}");
                 
            }

            // Returns true whether or not a position was solved.
            return true;
        }
        public static bool TryCalculatePosition(
        ConcurrentQueue<LocationInfo> infos,
        out PositionResult result,
        sbyte maxRssi = -30,
        sbyte minRssi = -90,
        double rssiWeightFactor = 0.3)
        {
            result = default;

            // 参数校验
            if (infos == null || infos.Count < 2 || maxRssi <= minRssi)
                return false;

            // 1. 提取基站坐标
            var baseIds = infos.Select(item => item.BaseId).ToList();
            var baseCoordinates = PositionSolver.GenerateRMapCoordinates(baseIds, 0.5, 0).ToList();

            // 2. 计算归一化质量因子
            double range = maxRssi - minRssi;
            // RSSI is clamped to [minRssi, maxRssi] and scaled to 0–100. With the defaults, -60
            // gives (-60+90)/60*100 = 50, and -20 clamps to -30, which gives 100.
            var quality = infos.Select(info =>
            {
                double clampedRssi = Math.Max(minRssi, Math.Min(info.Rssi, maxRssi));
                return (clampedRssi - minRssi) / range * 100.0;
            }).ToList();

            // 3. 执行位置解算
            var (x, y) = PositionSolver.CalculatePosition(
                infos.Select(info => info.Distance / 100.0).ToList(),
                infos.Select(info => (double)info.Angle).ToList(),
                baseCoordinates,
                quality,
                rssiWeightFactor
            );

            result = new PositionResult(x, y);

            return true;
        }

    }

    public class AreaInfo
    {
        public string Name { get; set; }
        public List<int> Device { get; set; } = new List<int>();
    }
}
