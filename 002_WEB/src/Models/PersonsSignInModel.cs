/*
 * Both sign-in operations finish at once: they set Count to 0 and ErrMessage to empty and return
 * true, reading and writing no data.
 */
using log4net;
using Dapper;
using System.Net.Sockets;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class PersonsSignInModel
    {
        /// <summary>
        /// 重置所有人员签到
        /// </summary>
        /// <param name="Count">重置的数量</param>
        /// <param name="ErrMessage">操作结果</param>
        public bool PersonsResetSignIn(out int Count, out string ErrMessage)
        {
            Count = 0;
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// 人员签到记录
        /// </summary>
        /// <param name="CardId">签到ID</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PersonsSignIn(int CardId, out int Count, out string ErrMessage)
        {
            // CardId is not read, so the result is the same for any card.
            Count = 0;
            ErrMessage = "";
            {
                return true;
            }

        }
    }
}
