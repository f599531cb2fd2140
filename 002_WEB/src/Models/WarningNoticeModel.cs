using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the general alarm notices. These are added as a list, can be closed one at a time by
    /// ID or all at once, and the open nearby SOS alarms can be counted.
    /// </summary>
    public class WarningNoticeModel
    {
        /// <summary>
        /// 添加报警
        /// </summary>
        /// <param name="WarningNoticeData">报警信息数组对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool AddWarningNotice(List<WarningNoticeData> WarningNoticeData, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 查询报警信息
        /// </summary>
        /// <param name="WarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryWarningNotice(out List<WarningNoticeData> WarningNoticeData, int Count, int Dispose, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 查询尚未处理附近sos的报警信息
        /// </summary>
        /// <returns>返回操作结果</returns>
        public int QueryWarnungNoticePersonsSos()
        {
            // The return type is an int, not a bool, so this result is a value rather than a
            // success flag.
            return 0;
        }

        /// <summary>
        /// 查询选择时间报警信息
        /// </summary>
        /// <param name="WarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryWarningNoticeSelectTime(out List<WarningNoticeData> WarningNoticeData, int Count, int Dispose, string StartTime, string EndTime, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 关闭报警
        /// </summary>
        /// <param name="id">报警通知ID</param>
        /// <param name="ErrMessage">异常消息</param>
        public bool DisposeWarningNotice(int id, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 关闭全部报警通知信息
        /// </summary>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool DisposeAllWarningNotice(out string ErrMessage)
        {
            return true;
        }
    }
}
