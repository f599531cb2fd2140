using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Timers;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.PointingDevice;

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
            Notice(NoticeDeviceList, u => u.SendNoticeInfo(type, mode));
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
            Notice(id, u => u.SendClearNoticeInfo());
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
                Notice(NoticeDeviceList, u => u.SendClearNoticeInfo());
                NoticeDeviceList = new List<int>();
            }
            else
            {
                Notice(NoticeDeviceList, u => u.GetNoticeInfo());
            }
        }

        /// <summary>
        /// Hands the notice to the positioning devices (LC_UWB) among the ids.
        /// </summary>
        private static void Notice(List<int> id, System.Action<LC_UWB> send)
        {
            foreach (LC_UWB Uwb in PointingDeviceInit.LC_UWB_LIST.Where(u => id.Contains(u.Id)))
            {
                send(Uwb);
            }
        }

        #region 大屏获取通知成功设备的数据
        /// <summary>
        /// 大屏获取通知成功设备的数据
        /// </summary>
        /// <returns></returns>
        public static GetOnNoticeInfoData GetNoticeSuccessDevice()
        {
            // A target succeeds once its positioning device has answered that it holds the notice.
            List<int> Targets = NoticeDeviceList;
            List<int> Success = Targets.Where(d => PointingDeviceInit.LC_UWB_LIST.Any(u => u.Id == d && u.NoticeSuccess)).ToList();
            return new GetOnNoticeInfoData
            {
                SuccessDeviceList = Success,
                ErrorDeviceList = Targets.Except(Success).ToList()
            };
        }
        #endregion
    }
}
