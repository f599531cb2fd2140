using System;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    /// <summary>
    /// Log calls of the device classes (LC_EMD, LC_UWB, LC_STEP); they go
    /// to LogHelper's Info and Error logs.
    /// </summary>
    public static class LogMessage
    {
        public static void Info(string message)
        {
            LogHelper.Info(message);
        }

        public static void Debug(string message)
        {
            LogHelper.Info(message);
        }

        public static void Error(Exception ex)
        {
            LogHelper.Error(ex.Message, ex);
        }
    }
}
