using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the EMD alarm notices. Normal and abnormal alarms are added through separate methods,
    /// and all notices can be closed at once.
    /// </summary>
    public class EMDWarningNoticeModel
    {
        /// <summary>
        /// 添加常规报警
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool AddNormalEMDWarningNotice(EMDWarningNoticeData EMDWarningNoticeData, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 添加异常报警
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool AddAbnormalEMDWarningNotice(EMDWarningNoticeData EMDWarningNoticeData, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 查询选择时间报警信息
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryWarningNoticeSelectTime(out List<EMDWarningNoticeData> EMDWarningNoticeData, int Count, int Dispose, string StartTime, string EndTime, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 查询报警信息
        /// </summary>
        /// <param name="EMDWarningNoticeData">报警信息数组对象</param>
        /// <param name="Count">占的位数</param>
        /// <param name="Dispose">如果报警忽略，报警是否可见</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool QueryEMDWarningNotice(out List<EMDWarningNoticeData> EMDWarningNoticeData, int Count, int Dispose, out string ErrMessage)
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
