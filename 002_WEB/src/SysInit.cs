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
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DataProcessing;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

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

        /// <summary>
        /// The settings document as read at start-up (the defaults of Config/ when none is saved).
        /// </summary>
        private static WebConfig Config = new WebConfig();

        public void ConfigInit()
        {
            if (!new ConfigSettingModel().GetConfigSetting(out Config, out string ErrMessage))
            {
                LogHelper.Error($"配置读取失败: {ErrMessage}");
            }
            // access records, online persons and day counts go to the database every 5 s
            HistoryDataSaveTimer = new System.Timers.Timer(5000);
            HistoryDataSaveTimer.Elapsed += HistoryDataSaveCall;
            HistoryDataSaveTimer.Start();
            // stay times and class time-outs of the online persons every minute
            PersonsTimeOutExitTimer = new System.Timers.Timer(60000);
            PersonsTimeOutExitTimer.Elapsed += PersonsTimeOutCall;
            PersonsTimeOutExitTimer.Start();
            // the operation log queue goes to the database every 5 s
            LogWriteTimer = new System.Timers.Timer(5000);
            LogWriteTimer.Elapsed += LogSaveCall;
            LogWriteTimer.Start();
            // LED data every SyncPeriod seconds (0: no sync)
            if (Config.LedData.SyncPeriod > 0)
            {
                LedDataSaveTimer = new System.Timers.Timer(Config.LedData.SyncPeriod * 1000);
                LedDataSaveTimer.Elapsed += LedDataSaveCall;
                LedDataSaveTimer.Start();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, not the UI thread, and a new
        /// tick can start before the previous handler finishes.
        /// </summary>
        private void HistoryDataSaveCall(Object source, ElapsedEventArgs e)

        {
            HistorySync();
            // at the first tick and then once an hour (720 ticks of 5 s), access records older than
            // the settings' SaveDay days are deleted (0: kept for ever)
            if (HistoryDataSaveTimerCount++ % 720 == 0
                && new ConfigSettingModel().GetConfigSetting(out WebConfig setting, out _) && setting.DataSave.SaveDay > 0)
            {
                ExeDapper.DeleteAccessRecordsBefore(DateTime.Now.Date.AddDays(-setting.DataSave.SaveDay));
            }
        }

        private void LedDataSaveCall(Object source, ElapsedEventArgs e)
        {
            LedDataSync();
        }


        private void LogSaveCall(Object source, ElapsedEventArgs e)
        {
            List<OperationLogDataInfo> list = new List<OperationLogDataInfo>();
            while (OperationLog.OperationLogDataInfoList.TryDequeue(out OperationLogDataInfo dataInfo))
            {
                list.Add(dataInfo);
            }
            if (list.Count > 0 && !new OperationLogModel().OperationLogAdd(list, out string ErrMessage))
            {
                LogHelper.Error($"操作日志保存失败: {ErrMessage}");
            }
        }


        private void PersonsTimeOutCall(Object source, ElapsedEventArgs e)
        {
            PersonsStatistics.UpdateOnlinePersonsStayTime();
            PersonsStatistics.PersonsTimeOutExit();
        }


        /// <summary>
        /// The data the LED displays show, as the settings' LedData switches choose, to the
        /// secondary database (DbSyncer).
        /// </summary>
        private void LedDataSync()
        {
            DataSynchronism sync = new DataSynchronism();
            string ErrMessage = "";
            if ((Config.LedData.OnlinePersons && !sync.OnlinePersonsSync(out ErrMessage))
                || (Config.LedData.OnlineCars && !sync.OnlineCarsSync(out ErrMessage))
                || (Config.LedData.EMRealTimeData && !sync.EMFactorValueRealTimeSync(out ErrMessage)))
            {
                LogHelper.Error($"LED数据同步失败: {ErrMessage}");
            }
        }

        /// <summary>
        /// Public, unlike the timer callbacks, so it can be called directly outside the timer
        /// schedule.
        /// </summary>
        public void HistorySync()
        {
            // Person access records (the last 15 stay in PersonsRecordData15) and car access
            // records go to their tables; then the online list and the day counts are saved.
            List<PersonsRecordData> records = new List<PersonsRecordData>();
            while (PersonsStatistics.PersonsRecordData.TryTake(out PersonsRecordData record))
            {
                records.Add(record);
            }
            foreach (PersonsRecordData record in records.OrderBy(e => e.Time))
            {
                ExeDapper.AddPersonsAccessRecord(record);
                PersonsStatistics.PersonsRecordData15.Enqueue(record);
                while (PersonsStatistics.PersonsRecordData15.Count > 15 && PersonsStatistics.PersonsRecordData15.TryDequeue(out _))
                {
                }
            }
            List<CarsRecordData> cars = new List<CarsRecordData>();
            while (CarStatistics.CarsRecordData.TryTake(out CarsRecordData car))
            {
                cars.Add(car);
            }
            foreach (CarsRecordData car in cars.OrderBy(e => e.SnapTime))
            {
                ExeDapper.AddCarsAccessRecord(car);
            }
            ExeDapper.SaveOnlinePersons(PersonsStatistics.OnlinePeople.Values);
            ExeDapper.SavePersonEnterCount(PersonsStatistics.PersonEnterCountData.Values, PersonsStatistics.PersonExportCountData.Values);
        }
    }


   


}
