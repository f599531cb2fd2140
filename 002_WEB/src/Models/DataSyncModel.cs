using log4net;
using System.Collections.Generic;
using System.Net.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Config;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Remote data sync operations; every method returns true, and each ErrMessage is set to an
    /// empty string.
    /// </summary>
    public class DataSyncModel
    {
        public bool SyncRemoteDbBranch(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool SyncRemoteDbPosition(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// StartIndex and Count are not read; the result is always an empty list.
        /// </summary>
        public bool QueryPersonsLimit(int StartIndex, int Count, out List<隧道施工人员安全管理系统_WEB_.Data.PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            PersonsInfo = new List<隧道施工人员安全管理系统_WEB_.Data.PersonsInfo>();
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Reports success whether or not any rows exist, so a clear then insert sequence always
        /// proceeds.
        /// </summary>
        public bool ClearRemoteDbPersons(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Returns true for a null or empty list as well as a populated one.
        /// </summary>
        public bool InsertRemotePersons(List<隧道施工人员安全管理系统_WEB_.Data.PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Empty, null or duplicate record lists all report success with no error message.
        /// </summary>
        public bool PersonsPointRecordSync(List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Reports success even though no partition is checked or created, so callers relying on a
        /// partition existing get no failure signal.
        /// </summary>
        public bool CheckPointRecordTablePartition(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool EMFactorValueRecordSync(List<EMFactorDataValueRecord> EMFactorDataValueRecord, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Same contract as the point-record partition check: true with an empty message.
        /// </summary>
        public bool CheckEMFactorValueRecordTablePartition(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool EmFactorRealTimeSync(List<EMFactorRealTimeValue> EMFactorRealTimeValue, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool OnlinePersonsSync(List<OnlinePeopleInfo> OnlinePeopleInfoList, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The out list is a fresh empty list, never null.
        /// </summary>
        public bool GetOnlinePersons(out List<OnlinePeopleInfo> OnlinePeopleInfoList, out string ErrMessage)
        {
            OnlinePeopleInfoList = new List<OnlinePeopleInfo>();
            ErrMessage = "";
            return true;
        }

        public bool PersonsAccessRecordSync(List<PersonsRecordData> PersonsRecordDataList, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool OnlineCarsSync(List<OnlineCarInfo> OnlineCarInfoList, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool CarsAccessRecordSync(List<CarsRecordData> CarsRecordDataList, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Returns a fresh empty list, so callers see no online cars.
        /// </summary>
        public bool GetOnlineCars(out List<OnlineCarInfo> OnlineCarInfoList, out string ErrMessage)
        {
            OnlineCarInfoList = new List<OnlineCarInfo>();
            ErrMessage = "";
            return true;
        }

        public bool ClearFistoryData(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Returns true for any table name, including null or empty.
        /// </summary>
        public bool RepairTable(string tab_name)
        {
            return true;
        }
    }
}
