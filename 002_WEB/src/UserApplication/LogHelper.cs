using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using log4net;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Data;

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
        /// <param name="ex">错误信息</param>
        public static void Error(Exception ex)
        {
            Error(ex.Message, ex);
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
    
        /// <summary>
        /// The person of an access record (JSON text); an empty record when the text is no such JSON.
        /// </summary>
        public static bool TryDeserializePersonsRecordData(string json, out PersonsRecordData data)
        {
            return TryDeserialize(json, out data);
        }

        /// <summary>
        /// The car of an access record (JSON text); an empty record when the text is no such JSON.
        /// </summary>
        public static bool TryDeserializeCarsRecordData(string json, out CarsRecordData data)
        {
            return TryDeserialize(json, out data);
        }

        private static bool TryDeserialize<T>(string json, out T data) where T : new()
        {
            try
            {
                data = JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException ex)
            {
                Error($"记录数据不是JSON: {json}", ex);
                data = default;
            }
            if (data == null)
            {
                data = new T();
                return false;
            }
            return true;
        }
    }

}
