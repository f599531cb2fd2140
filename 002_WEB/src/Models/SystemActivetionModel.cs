using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the operations that read and update the activation record, including the last run
    /// time.
    /// </summary>
    public class SystemActivetionModel
    {
        /// <summary>
        /// 查询激活状态
        /// </summary>
        /// <param name="SystemActivetionData">激活信息对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool ActivetionStateQuery(out SystemActivetionData SystemActivetionData, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 更新最后运行时间
        /// </summary>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool LastRunTimeUpdate(out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 更新激活信息
        /// </summary>
        /// <param name="ActivationTime">激活时间</param>
        /// <param name="OverdueTime">过期时间</param>
        /// <param name="LastRunTime">上次运行时间</param>
        /// <param name="Verify">验证</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool ActivetionUpdate(string ActivationTime, string OverdueTime, string LastRunTime, string Verify, out string ErrMessage)
        {
            return true;
        }
    }
}
