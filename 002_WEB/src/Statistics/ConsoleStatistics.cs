using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Timers;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// Notice state is static and shared. NoticeDeviceList is replaced, never changed in place,
    /// so the timer and API threads each see a whole list.
    /// </summary>
    public static class ConsoleStatistics
    {
        /// <summary>
        /// 目标设备列表
        /// </summary>
        public static List<int> NoticeDeviceList = new List<int>();

        /// <summary>
        /// 通知成功记录
        /// </summary>
        public static int NoticeTime = 0;

        /// <summary>
        /// 记录循环器
        /// </summary>
        static System.Timers.Timer NoticeTimer = new System.Timers.Timer(5000);     

        static ConsoleStatistics()
        {
            NoticeTimer.Elapsed += NoticeTimerCall;
        }

        /// <summary>
        /// 通知类型参数
        /// </summary>
        static byte NoticeType = 0x00;

        /// <summary>
        /// 通知方式参数
        /// </summary>
        static byte NoticeMode = 0x00;

        /// <summary>
        /// 设置通知参数
        /// </summary>
        /// <param name="id">设备id</param>
        /// <param name="type">通知类型</param>
        /// <param name="mode">通知方式</param>
        /// <param name="time">持续时间</param>
        /// <returns></returns>
        public static bool SetNotice(List<int> id,byte type,byte mode,int time)
        {
            if (id == null || id.Count == 0)
            {
                return false;
            }
            NoticeType = type;
            NoticeMode = mode;
            NoticeTime = time;
            NoticeDeviceList = new List<int>(id);
            // Restarted, so the new notice's time counts from now.
            NoticeTimer.Stop();
            NoticeTimer.Start();
            return true;
        }

        /// <summary>
        /// 清空所有目标设备的通知
        /// </summary>
        /// <param name="id">设备id</param>
        public static bool ClearNotice(List<int> id)
        {
            if (id == null)
            {
                return false;
            }
            NoticeDeviceList = NoticeDeviceList.Where(d => !id.Contains(d)).ToList();
            if (NoticeDeviceList.Count == 0)
            {
                NoticeTimer.Stop();
                NoticeTime = 0;
            }
            return true;
        }

        /// <summary>
        /// 定时器循环更新工区通知标注
        /// </summary>
        private static void NoticeTimerCall(object sender, ElapsedEventArgs e)
        {
            NoticeTime -= (int)(NoticeTimer.Interval / 1000);
            if (NoticeTime <= 0)
            {
                NoticeTimer.Stop();
                NoticeTime = 0;
                NoticeDeviceList = new List<int>();
            }
        }

        #region 大屏获取通知成功设备的数据
        /// <summary>
        /// 大屏获取通知成功设备的数据
        /// </summary>
        /// <returns></returns>
        public static GetOnNoticeInfoData GetNoticeSuccessDevice()
        {
            return new GetOnNoticeInfoData
            {
                SuccessDeviceList = new List<int>(NoticeDeviceList),
                ErrorDeviceList = new List<int>()
            };
        }
        #endregion
    }
}
