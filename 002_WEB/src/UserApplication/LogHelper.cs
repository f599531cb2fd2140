using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using log4net;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public class LogHelper
    {
        /// <summary>
        /// 界面显示日志，只显示最近1000行
        /// </summary>
        public static ConcurrentQueue<string> LogText = [];

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Info(string message)
        {
            string strLog = $"[INFO] {DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}";
            LogText.Enqueue(strLog);
            while (LogText.Count > 1000)
            {
                LogText.TryDequeue(out _);
            }
            log4net.Config.XmlConfigurator.Configure();
            ILog log = LogManager.GetLogger("Info");
            log.Info(message);
        }

        
        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="message">操作描述</param>
        /// <param name="ex">错误信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(string message, Exception ex)
        {
            //写入Console
#if DEBUG
            Console.WriteLine("[ERROR] " + ex.Message);
#endif
            string strLog = $"[Error] {DateTime.Now:yyyy-MM-dd HH:mm:ss} {ex.Message}";
            LogText.Enqueue(strLog);
            while (LogText.Count > 1000)
            {
                LogText.TryDequeue(out _);
            }
            Debug.WriteLine(message);
            log4net.Config.XmlConfigurator.Configure();
            ILog log = LogManager.GetLogger("Error");
            log.Error(message, ex);
        }

        /// <summary>
        /// 记录异常日志
        /// </summary>
        /// <param name="message">操作描述</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(string message)
        {
            //写入Console
#if DEBUG
            Console.WriteLine("[ERROR] " + message);
#endif
            string strLog = $"[Error] {DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}";
            LogText.Enqueue(strLog);
            while (LogText.Count > 1000)
            {
                LogText.TryDequeue(out _);
            }
            Debug.WriteLine(message);
            log4net.Config.XmlConfigurator.Configure();
            ILog log = LogManager.GetLogger("Error");
            log.Error(message);
        }
    }
}
