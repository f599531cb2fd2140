/*
 * Converts a mileage distance along a tunnel into map pixel coordinates plus the name of the
 * subdomain it falls in. Init loads the area configuration JSON and the subdomain list and empties
 * the spline cache. ConvertDistance scales the distance into the subdomain's drawing width and
 * splits the result into an X and a Y offset. For distances off the SplineProportion grid, it adds
 * a correction read from a per-area cache of the QueryTable file. Init must run first: with the
 * default config and an empty list, the lookups throw.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public static class LocationQuery
    {
        /// <summary>
        /// 缓存表
        /// </summary>
        private static ConcurrentDictionary<string, Dictionary<int, string>> DistanceCoordinate = [];

        /// <summary>
        /// 区间数据
        /// </summary>
        private static MapAreaConfigData MapAreaConfigData = new();

        /// <summary>
        /// 子域
        /// </summary>
        private static List<SubdomainDataInfo> SubdomainList = [];

        /// <summary>
        /// LocationQuery初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            MapAreaModel model = new MapAreaModel();
            MapAreaConfigData = model.MapAreaQuery(out string Data, out _) ? JsonConvert.DeserializeObject<MapAreaConfigData>(Data) : new();
            model.QuerySubdomain(out List<SubdomainDataInfo> Subdomains, null, out _);
            SubdomainList = Subdomains;
            // A new configuration may name another spline table.
            DistanceCoordinate.Clear();
        }

        /// <summary>
        /// 将长度转换为坐标
        /// </summary>
        /// <param name="AreaName">区域名称</param>
        /// <param name="Distance">长度</param>
        /// <param name="CoordinateX">横</param>
        /// <param name="CoordinateY">竖</param>
        /// <param name="Subdomain">所在子域</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConvertDistance(string AreaName, float Distance, out float CoordinateX, out float CoordinateY, out string Subdomain)
        {
            //整米坐标需要单独计算
            int Low = (int)Distance;
            // 2500 serves first only as an offset for choosing the subdomain, the first one whose
            // mileage range holds Distance + 2500, and First throws InvalidOperationException when
            // none does; the variable is then reused for the scaled position.
            float ImageDistance = 2500;
            //当前查询距离所在子域
            SubdomainDataInfo subdomainDataInfo = SubdomainList.First(e => e.startMileageNumber <= Distance + ImageDistance && e.endMileageNumber >= Distance + ImageDistance);
            Subdomain = subdomainDataInfo.subdomain;
            //获取区域化实际距离与图纸距离的比值
            //((实际距离-区域最小距离)/总长度比例*（总长-两边差值）) + 左边差值
            MapPoint startMapPoint;
            // Without map points the subdomain is drawn from the origin (0,0), so X and Y become
            // plain offsets.
            if (subdomainDataInfo.mapPoint == null || subdomainDataInfo.mapPoint.Count == 0)
            {
                startMapPoint = new MapPoint()
                {
                    AreaId = AreaName,
                    height = 0,
                    lat = 0,
                    lng = 0,
                    Subdomain = subdomainDataInfo.subdomain,
                    width = 1280,
                    X = 0,
                    Y = 0,
                    z_index = 0
                };
            }
            else
            {
                startMapPoint = subdomainDataInfo.mapPoint[0];
            }
            //获得根据比例计算出来的位置		
            ImageDistance = (((Distance - subdomainDataInfo.startMileageNumber) / (subdomainDataInfo.endMileageNumber - subdomainDataInfo.startMileageNumber) * (subdomainDataInfo.width - (subdomainDataInfo.startMileageX + subdomainDataInfo.endMileageX))) + 100);

            //计算整数部分
            int integer = (int)ImageDistance;


            //计算小数部分		
            //小数还需要判断与整数部分是否大于等于50，是则加一
            int decimals = (int)((ImageDistance - integer) * 100 + 0.499);

            // Rounding reaches 100 only when the fraction is at least 0.99501; the Y offset then
            // wraps to 0 without carrying into integer. Example: ImageDistance 345.678 gives
            // integer 345 and decimals (int)(67.8 + 0.499) = 68.
            if (decimals >= 100)
            {
                decimals %= 100;
            }

            // X offsets wrap at 1000 pixels, so 1234 becomes 234.
            if (integer >= 1000)
            {
                integer %= 1000;
            }

            //获取缓存位置
            CoordinateX = startMapPoint.X + integer;
            // The fractional part of the scaled position becomes the Y offset in hundredths, so
            // 345.678 from start point (10,20) gives (355, 88).
            CoordinateY = startMapPoint.Y + decimals;


            //判断是否能被整除
            if (Low % MapAreaConfigData.SplineProportion != 0)
            {
                // A SplineProportion of 0 makes the modulo above throw DivideByZeroException, and
                // whole distances on the grid keep the uncorrected coordinates.
                if (DistanceCoordinate.TryGetValue(AreaName, out Dictionary<int, string> Coordinates))
                {
                    //判断是否拥有小数点后数据
                    if (Coordinates.TryGetValue((int)(Distance) + MapAreaConfigData.SplineProportion, out string csv))
                    {
                        string[] strs = csv.Split(',');
                        CoordinateX += float.Parse(strs[0]) * 60;
                        CoordinateY += float.Parse(strs[1]) * 60 * -1;
                    }
                }
                else
                {
                    //缓存未有，则加载配置表获取指定表情
                    if (CheckWinCfg.IsStaticIP(out _))
                    {
                        // The first call for an area only fills the cache and returns uncorrected
                        // coordinates. If the file is missing or IsStaticIP is false, nothing is
                        // cached and later calls read the file again.
                        if (!string.IsNullOrWhiteSpace(MapAreaConfigData.QueryTable))
                        {
                            if (System.IO.File.Exists(MapAreaConfigData.QueryTable))
                            {
                                string[] SplineConfig = System.IO.File.ReadAllLines(MapAreaConfigData.QueryTable);
                                int index = 0;
                                Dictionary<int, string> keepValues = [];
                                for (int i = 0; i < SplineConfig.Length; i++)
                                {
                                    for (int j = 0; j < MapAreaConfigData.SplineProportion; j++)
                                    {
                                        if (index < SplineConfig.Length)
                                        {
                                            // index always equals SplineProportion*i + j, so each
                                            // key is simply the line number, running 0, 1, 2 and
                                            // so on in file order.
                                            keepValues.Add((MapAreaConfigData.SplineProportion * i) + j, SplineConfig[index++]);
                                        }
                                    }
                                    //超出范围
                                    if (index >= SplineConfig.Length) { break; }
                                }
                                DistanceCoordinate.TryAdd(AreaName, keepValues);
                            }
                        }
                    }

                }
            }
            return true;
        }


        /// <summary>
        /// 查询区域化距离
        /// </summary>
        /// <param name="AreaName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<float> QueryAreaDistance(string AreaName)
        {
            // Returns null when track is null or no entry matches AreaName; otherwise returns the
            // first match's own Distance list.
            return MapAreaConfigData.track?.FirstOrDefault(e => e.Area == AreaName)?.Distance;
        }

    }

}
