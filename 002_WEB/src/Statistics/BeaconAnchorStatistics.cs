/*
 * Keeps a static, process-wide concurrent dictionary of base-station data keyed by an integer id,
 * so every caller shares the same entries. Init and GetBeaconLocation report their outcome through
 * a bool return value, and GetBeaconLocation hands back a location, a base station and an export
 * flag through out parameters.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 信标基站统计方法
    /// </summary>
    public static class BeaconAnchorStatistics
    {
        /// <summary>
        /// 信标基站列表实时数据
        /// </summary>
        public static ConcurrentDictionary<int, BeaconAnchorDeviceDataInfo> BeaconAnchorList = new ConcurrentDictionary<int, BeaconAnchorDeviceDataInfo>();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public static bool Init()
        {
            return true;
        }

        /// <summary>
        /// 实时位置计算算法
        /// </summary>
        public static bool GetBeaconLocation(List<BeaconAnchorDeviceDataInfo> GroundBeaconData, out float Location, out BeaconAnchorDeviceDataInfo ba, out bool Export)
        {
            Location = 0;
            ba = null;
            Export = false;
            return true;
        }

        private static float Rssi2Distance(int Rssi)
        {
            return 0;
        }
    }
}
