using System;
using System.Management;
using System.Windows.Forms;
using System.Threading;
using 隧道施工人员安全管理系统_WEB_.Device;
using log4net;
using System.Dynamic;
using log4net.Core;
using 隧道施工人员安全管理系统_WEB_.Services;
using System.Net.Sockets;
using System.Timers;

using Microsoft.Win32;



namespace 隧道施工人员安全管理系统_WEB_
{
    public class SysInit
    {
        private int HistoryDataSaveTimerCount;

        private int TableRepairCheckTime;

        /// <summary>
        /// Static, so these four timers are shared by every SysInit instance.
        /// </summary>
        private static System.Timers.Timer HistoryDataSaveTimer;
        private static System.Timers.Timer LedDataSaveTimer;
        private static System.Timers.Timer LogWriteTimer;
        private static System.Timers.Timer PersonsTimeOutExitTimer;

        public void ConfigInit()
        {
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, not the UI thread, and a new
        /// tick can start before the previous handler finishes.
        /// </summary>
        private void HistoryDataSaveCall(Object source, ElapsedEventArgs e)

        {
        }

        private void LedDataSaveCall(Object source, ElapsedEventArgs e)
        {
        }


        private void LogSaveCall(Object source, ElapsedEventArgs e)
        {

        }


        private void PersonsTimeOutCall(Object source, ElapsedEventArgs e)
        {

        }


        private void LedDataSync()
        {
        }

        /// <summary>
        /// Public, unlike the timer callbacks, so it can be called directly outside the timer
        /// schedule.
        /// </summary>
        public void HistorySync()
        {

        }
    }


   


}
