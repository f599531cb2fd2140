/*
 * Thin wrappers that send statistics-module messages to LogHelper: Info and Debug both go to
 * LogHelper.Info, and Error goes to LogHelper.Error as the message's text.
 */
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 统计模块日志，写入 LogHelper 的 Info 日志
    /// </summary>
    public static class mylog
    {
        public static void Info(string message)
        {
            LogHelper.Info(message);
        }

        public static void Debug(string message)
        {
            LogHelper.Info(message);
        }

        public static void Error(object message)
        {
            LogHelper.Error(message.ToString());
        }
    }
}
