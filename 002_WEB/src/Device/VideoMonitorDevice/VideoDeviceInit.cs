using System;
using System.Collections.Generic;
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    /// <summary>
    /// 当前监控通道
    /// </summary>
    public partial class VideoDeviceInit
    {
        /// <summary>
        /// This is a static list shared by all callers. RtspVideo.Close removes entries from it,
        /// and List&lt;T&gt; has no locking of its own.
        /// </summary>
        public static List<隧道施工人员安全管理系统_WEB_.Data.VideoDeviceDataInfo> VideoDeviceDataInfo = new List<Data.VideoDeviceDataInfo>();

        /// <summary>
        /// 是否已经启动
        /// </summary>
        private static bool ZlmediakitStartFlag = false;
        /// <summary>
        /// 启动运行
        /// </summary>
        public static void Init()
        {
           
        }

        /// <summary>
        /// This always returns true, with Url null and ErrMessage empty.
        /// </summary>
        public bool CreateFlvUrl(int Id, out string Url, out string ErrMessage)
        {
            ErrMessage = "";
            Url = null;
            return true;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public static async void Close()
        {
            try
            {

            }
            catch (Exception Ex)
            {

            }
        }

    }
}
