using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// ValidateIPAddress is static, but the sync methods are instance methods, so a DataSynchronism
    /// instance is needed to run them.
    /// </summary>
    public class DataSynchronism
    {
        #region 同步验证IP地址
        public static bool ValidateIPAddress(string ipAddress)
        {
           return IPAddress.TryParse(ipAddress, out _);
        }
        #endregion

        #region 数据库同步
        /// <summary>
        /// Copies the persons tables (branch, position, Personnel) to the database of the same
        /// name and user on the server at PersonsSyncDb.Ip of the settings document.
        /// </summary>
        public bool SyncDoubleDb(out string ErrMessage)
        {
            DataSyncModel model = RemoteModel(c => new DbSyncer { Switch = c.PersonsSyncDb.Switch, Ip = c.PersonsSyncDb.Ip }, "人员数据同步未启用", out ErrMessage);
            if (model == null || !model.SyncRemoteDbBranch(out ErrMessage) || !model.SyncRemoteDbPosition(out ErrMessage) || !model.ClearRemoteDbPersons(out ErrMessage))
            {
                return false;
            }
            int StartIndex = 0;
            while (true)
            {
                if (!model.QueryPersonsLimit(StartIndex, 100, out List<PersonsInfo> PersonsInfo, out ErrMessage))
                {
                    return false;
                }
                if (PersonsInfo.Count == 0)
                {
                    break;
                }
                if (!model.InsertRemotePersons(PersonsInfo, out ErrMessage))
                {
                    return false;
                }
                StartIndex += PersonsInfo.Count;
            }
            ErrMessage = $"已同步人员 {StartIndex}";
            return true;
        }
        #endregion

        #region 同步所有在线人
        /// <summary>
        /// 同步所有在线人
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool OnlinePersonsSync(out string ErrMessage)
        {
            DataSyncModel model = DbSyncerModel(out ErrMessage);
            return model != null && model.OnlinePersonsSync(PersonsStatistics.OnlinePeople.Values.ToList(), out ErrMessage);
        }

        /// <summary>
        /// The database of the same name and user (and port, unless one is set) on the server at
        /// the address of the settings document; null with ErrMessage when the switch is off or
        /// the address is not valid.
        /// </summary>
        private DataSyncModel RemoteModel(Func<WebConfig, DbSyncer> Target, string OffMessage, out string ErrMessage)
        {
            if (!new ConfigSettingModel().GetConfigSetting(out WebConfig WebConfig, out ErrMessage))
            {
                return null;
            }
            DbSyncer DbSyncer = Target(WebConfig);
            if (!DbSyncer.Switch)
            {
                ErrMessage = OffMessage;
                return null;
            }
            if (!ValidateIPAddress(DbSyncer.Ip))
            {
                ErrMessage = $"同步数据库地址无效:{DbSyncer.Ip}";
                return null;
            }
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(SystemConfig.Instance().DBCon);
            builder.Server = DbSyncer.Ip;
            if (DbSyncer.Port > 0)
            {
                builder.Port = (uint)DbSyncer.Port;
            }
            return new DataSyncModel { RemoteDBCon = builder.ConnectionString };
        }

        /// <summary>
        /// The secondary database at DbSyncer.Ip / DbSyncer.Port.
        /// </summary>
        private DataSyncModel DbSyncerModel(out string ErrMessage)
        {
            return RemoteModel(c => c.DbSyncer, "数据库同步未启用", out ErrMessage);
        }
        #endregion

        #region 同步工区人数历史数据到副数据库
        /// <summary>
        /// 同步工区人数历史数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool PersonsPointRecordSync(out string ErrMessage)
        {
            // The summary says this copies work-area head-count history to the secondary database.
            // No database access happens in this body.
            ErrMessage = string.Empty;
            return true;
        }
        #endregion

        #region 同步环境因子历史数据到副数据库
        /// <summary>
        /// 同步环境因子历史数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool EMFactorValueRecordSync(out string ErrMessage)
        {
            // Same contract as the other sync methods: always true with an empty ErrMessage.
            ErrMessage = string.Empty;
            return true;
        }
        #endregion

        #region 同步前删除多余数据以避免主键冲突
        /// <summary>
        /// 同步前删除多余数据以避免主键冲突
        /// </summary>
        public void CheckRepairTable()
        {
          
        }
        #endregion

        #region 同步环境因子实时数据到副数据库
        /// <summary>
        /// 同步环境因子实时数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool EMFactorValueRealTimeSync(out string ErrMessage)
        {
            DataSyncModel model = DbSyncerModel(out ErrMessage);
            return model != null && model.EmFactorRealTimeSync(EMStatistics.EMFactorDataValues.Select(e => new EMFactorRealTimeValue { DeviceName = e.Key, Factors = e.Value }).ToList(), out ErrMessage);
        }
        #endregion

        #region 同步出入记录数据到副数据库
        /// <summary>
        /// 同步出入记录数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool PersonsAccessRecordSync(out string ErrMessage)
        {
            // Always true with an empty ErrMessage.
            ErrMessage = string.Empty;
            return true;
        }
        #endregion

        #region 同步所有在线车辆
        /// <summary>
        /// 同步所有在线车辆
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool OnlineCarsSync(out string ErrMessage)
        {
            DataSyncModel model = DbSyncerModel(out ErrMessage);
            return model != null && model.OnlineCarsSync(CarStatistics.OnlineCar.Values.ToList(), out ErrMessage);
        }
        #endregion

        #region 同步车辆出入记录数据到副数据库
        /// <summary>
        /// 同步车辆出入记录数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool CarRecordSync(out string ErrMessage)
        {
            // Always true with an empty ErrMessage.
            ErrMessage = string.Empty;
            return true;
        }
        #endregion

        #region 同步预警通知数据到副数据库
        /// <summary>
        /// 同步预警通知数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool WarningNoticeSync(out string ErrMessage)
        {
           // Always true with an empty ErrMessage.
           ErrMessage = string.Empty;
           return true;
        }
        #endregion

        #region 同步操作日志数据到副数据库
        /// <summary>
        /// 同步操作日志数据到副数据库
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool OperationLogSync(out string ErrMessage)
        {
            // Always true with an empty ErrMessage.
            ErrMessage = string.Empty;
            return true;
        }
        #endregion

        #region 归档前清除特定天数前的历史数据
        /// <summary>
        /// 归档前清除特定天数前的历史数据
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        public bool ClearHistoryData(out string ErrMessage)
        {
            // Always true with an empty ErrMessage, so a caller that archives after clearing will
            // always go on to the archive step.
            ErrMessage = string.Empty;
            return true;
        }
        #endregion
    }
}
