/*
 * Holds a static, initially empty list of LC_EMD readers and three static entry points, Init,
 * ReloadDevice and Close, each of which returns true and does nothing else.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.EMDevice;

namespace 隧道施工人员安全管理系统_WEB_.Device.EMDevice
{
    public static class EMDeviceInit
    {
        //系统所有UDP读卡器列表
        public static List<LC_EMD> LC_EMD_LIST = new List<LC_EMD>();
       

        public static bool Init()
        {
            return true;
        }


        public static bool ReloadDevice()
        {
            return true;

        }

        public static bool Close()
        {
            return true;
        }
    }
}
