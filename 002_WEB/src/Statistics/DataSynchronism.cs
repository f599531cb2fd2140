using MySql.Data.MySqlClient;
using System.Collections.Generic;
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
            if (!new ConfigSettingModel().GetConfigSetting(out WebConfig WebConfig, out ErrMessage))
            {
                return false;
            }
            PersonsSyncDb PersonsSyncDb = WebConfig.PersonsSyncDb;
            if (!PersonsSyncDb.Switch)
            {
                ErrMessage = "人员数据同步未启用";
                return false;
            }
            if (!ValidateIPAddress(PersonsSyncDb.Ip))
            {
                ErrMessage = $"同步数据库地址无效:{PersonsSyncDb.Ip}";
                return false;
            }
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(SystemConfig.Instance().DBCon);
            builder.Server = PersonsSyncDb.Ip;
            DataSyncModel model = new DataSyncModel { RemoteDBCon = builder.ConnectionString };
            if (!model.SyncRemoteDbBranch(out ErrMessage) || !model.SyncRemoteDbPosition(out ErrMessage) || !model.ClearRemoteDbPersons(out ErrMessage))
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
            // The method always reports success, so a caller loop that stops on false will never
            // stop here.
            ErrMessage = string.Empty;
            return true;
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
            // Always true with an empty ErrMessage, so callers cannot detect a failed real-time
            // sync from the result.
            ErrMessage = string.Empty;
            return true;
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
            // Always true with an empty ErrMessage.
            ErrMessage = string.Empty;
            return true;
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
