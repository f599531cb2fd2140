using System;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.EMDevice;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Device.EMDevice
{
    public static class EMDeviceInit
    {
        public static List<LC_EMD> LC_EMD_LIST = new List<LC_EMD>();
        public static bool Init()
        {
            return ReloadDevice();
        }
        /// <summary>
        /// Stops every device, then starts one LC_EMD per device of table emdevice with the factors
        /// carrying its IPAddress. A device that fails to start (a Period of 0) is logged and left
        /// out; the others run and the result is false.
        /// </summary>
        public static bool ReloadDevice()
        {
            // Running devices and their collected factor values are dropped before loading, so a
            // failed device query leaves nothing running.
            Close();
            if (!new EMDeviceModel().EMDeviceQuery(out List<EMDeviceDataInfo> Devices, out string ErrMessage))
            {
                LogHelper.Error("环境监测设备加载失败：" + ErrMessage);
                return false;
            }
            bool Result = true;
            // Started devices are published to LC_EMD_LIST only after the loop; until then the
            // list is the empty one Close left.
            List<LC_EMD> Started = new List<LC_EMD>();
            foreach (EMDeviceDataInfo Device in Devices)
            {
                // A factor query failure skips only this device and makes the result false.
                if (!new EMFactorModel().EMFactorQuery(Device.IPAddress, out List<EMFactorDataInfo> Factors, out ErrMessage))
                {
                    LogHelper.Error(Device.Name + "环境因子加载失败：" + ErrMessage);
                    Result = false;
                    continue;
                }
                LC_EMD Emd = new LC_EMD(Device, Factors) { Id = Device.Id };
                try
                {
                    Emd.Start();
                    Started.Add(Emd);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(Device.Name + "启动失败：" + ex.Message);
                    Result = false;
                }
            }
            LC_EMD_LIST = Started;
            return Result;
        }
        public static bool Close()
        {
            foreach (LC_EMD Emd in LC_EMD_LIST)
            {
                Emd.Close();
            }
            LC_EMD_LIST = new List<LC_EMD>();
            // Values gathered by the stopped devices are cleared too, so none carry over into a
            // reload.
            EMStatistics.EMFactorDataValues.Clear();
            return true;
        }
    }
}
