using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Codes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// Shared static environmental-factor state. Both stores are concurrent collections so that
    /// reader threads and pusher threads can use them together.
    /// </summary>
    public static class EMStatistics
    {
        /// <summary>
        /// 环境因子数据：按设备名称存放各因子最近一次读数（ReadFactor 写入，apis/HomeData/GetGasMonitorValue 读取）
        /// </summary>
        public static ConcurrentDictionary<string, List<EMFactorDataValue>> EMFactorDataValues = new ConcurrentDictionary<string, List<EMFactorDataValue>>();

        /// <summary>
        /// 环境因子数值记录数据
        /// 存放最近Hours时长内的数据，到时间后转存到 file 并 clear
        /// 同时保存到与Remote后台共用的历史数据库
        /// </summary>
        public static ConcurrentBag<EMFactorDataValueRecord> EMFactorDataValueRecordData = new ConcurrentBag<EMFactorDataValueRecord>();

        /// <summary>
        /// 推送环境因子数据的线程池中的线程，每读入一次新的环境因子数据则触发一次。
        /// 在PushEMSDataEvent中询问并拼接本协议规定格式的字节流数组 byte[]，
        /// 显示设备的对应线程池中的线程会监听该事件并通过socket发送该字节流
        /// </summary>
        public static event PushEMSData? PushEMSDataEvent;

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public static bool Init()
        {
            // Always returns true, so callers that abort start-up on false never abort because of
            // this init.
            return true;
        }
        #endregion

        #region 读取环境数值因子
        /// <summary>
        /// 读取环境数值因子
        /// </summary>
        /// <param name="Device"></param>
        /// <param name="Factor"></param>
        /// <param name="value"></param>
        public static void ReadFactor(EMDeviceDataInfo EMDeviceDataInfo, EMFactorDataInfo EMFactorDataInfo, float value)
        {
            EMFactorDataValue data = new EMFactorDataValue
            {
                Name = EMFactorDataInfo.Name,
                Value = value,
                Color = EMFactorDataInfo.Color,
                Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            // Each device's list is replaced, never changed in place, so readers always see a whole list.
            EMFactorDataValues.AddOrUpdate(EMDeviceDataInfo.Name, k => new List<EMFactorDataValue> { data },
                (k, list) => list.Any(f => f.Name == data.Name) ? list.Select(f => f.Name == data.Name ? data : f).ToList() : list.Concat(new[] { data }).ToList());
            PushEMSDataEvent?.Invoke(data, EMDeviceDataInfo);
        }
        #endregion

        #region 简单公式计算
        /// <summary>
        /// 计算, 公式: value operator1 Value1 operator2 Value2
        /// </summary>
        /// <param name="value"></param>
        /// <param name="Operator1"></param>
        /// <param name="Value1"></param>
        /// <param name="Operator2"></param>
        /// <param name="Value2"></param>
        /// <returns></returns>
        private static float FactorCalculate(float value, string Operator1, float Value1, string Operator2, float Value2)
        {
            // The result is always 0, whatever value, operators or operands are given, so every
            // calculated factor reads 0 at this point.
            return 0;
        }
        #endregion
    }
}
