/*
 * Copies local data to the database named by RemoteDBCon, which must be set before any remote
 * write. Two helpers do the work: CopyTableToRemote mirrors a whole local table column by column,
 * and ReplaceRemoteRows rewrites a remote table as key plus JSON rows. Both delete every remote
 * row first and then insert one row per statement, so a failure part way returns false and leaves
 * the remote table partly filled. Persons are copied in pages: ClearRemoteDbPersons once, then
 * QueryPersonsLimit and InsertRemotePersons for each page, since the insert step deletes nothing.
 */
using log4net;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Data;
using System.Net.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Remote data sync operations. The persons methods copy the local `branch`, `position` and
    /// `Personnel` tables, and the online persons, online cars and current factor values, to the
    /// database at RemoteDBCon; the other methods still return true with an empty ErrMessage.
    /// </summary>
    public class DataSyncModel
    {
        /// <summary>
        /// Connection string of the second database.
        /// </summary>
        public string RemoteDBCon { get; set; }

        public bool SyncRemoteDbBranch(out string ErrMessage)
        {
            return CopyTableToRemote("branch", out ErrMessage);
        }

        public bool SyncRemoteDbPosition(out string ErrMessage)
        {
            return CopyTableToRemote("position", out ErrMessage);
        }

        /// <summary>
        /// Reads Count local persons from StartIndex on, in Id order.
        /// </summary>
        public bool QueryPersonsLimit(int StartIndex, int Count, out List<隧道施工人员安全管理系统_WEB_.Data.PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            // Ordering by Id keeps the pages stable between calls; with StartIndex 200 and Count
            // 100 the query returns the 201st to 300th persons.
            MySqlCommand command = new MySqlCommand($"SELECT {PersonsModel.Columns} FROM `Personnel` ORDER BY `Id` LIMIT @StartIndex, @Count;");
            command.Parameters.Add("@StartIndex", MySqlDbType.Int32).Value = StartIndex;
            command.Parameters.Add("@Count", MySqlDbType.Int32).Value = Count;
            return PersonsModel.Select(command, out PersonsInfo, out ErrMessage);
        }

        public bool ClearRemoteDbPersons(out string ErrMessage)
        {
            ErrMessage = "";
            // Less than zero is the failure test, because deleting from an already empty table
            // affects zero rows and is still a success.
            if (SQLHelper.ExecuteNonQuery(RemoteDBCon, "DELETE FROM `Personnel`;") < 0)
            {
                ErrMessage = "同步数据库错误!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the persons into the remote `Personnel` table with their own Ids.
        /// </summary>
        public bool InsertRemotePersons(List<隧道施工人员安全管理系统_WEB_.Data.PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            ErrMessage = "";
            // An empty list inserts nothing and returns true; the loop stops at the first failed
            // insert and keeps the rows already written.
            foreach (var item in PersonsInfo)
            {
                MySqlCommand command = new MySqlCommand($"INSERT INTO `Personnel`({PersonsModel.Columns}) VALUES (@Id, @Name, @Sex, @Age, @CardId, @Wno, @Branch, @Position, @IdCard, @ContactWay, @Exists, @Picture, @SignIn, @Message);");
                // The local Id is bound here since PersonsModel.AddParameters does not add one.
                command.Parameters.Add("@Id", MySqlDbType.Int32).Value = item.Id;
                PersonsModel.AddParameters(command, item);
                // AddParameters leaves out the two flags, so they are bound here as 1 or 0.
                command.Parameters.Add("@Exists", MySqlDbType.Int32).Value = item.Exists ? 1 : 0;
                command.Parameters.Add("@SignIn", MySqlDbType.Int32).Value = item.SignIn ? 1 : 0;
                if (SQLHelper.ExecuteNonQuery(RemoteDBCon, command.CommandText, command.Parameters.ToArray()) <= 0)
                {
                    ErrMessage = "同步数据库错误!";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the rows of a remote table with the rows of the local table of the same name.
        /// </summary>
        private bool CopyTableToRemote(string Table, out string ErrMessage)
        {
            ErrMessage = "";
            DataTable Result;
            // Table goes into the SQL text itself, not as a parameter, so only fixed table names
            // such as those of the two callers belong here.
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, $"SELECT * FROM `{Table}`;", out Result))
            {
                ErrMessage = "数据库错误!";
                return false;
            }
            // The remote table is emptied only after the local read has succeeded, so a failed
            // read leaves it untouched.
            if (SQLHelper.ExecuteNonQuery(RemoteDBCon, $"DELETE FROM `{Table}`;") < 0)
            {
                ErrMessage = "同步数据库错误!";
                return false;
            }
            // The remote table must have columns of the same names, since the insert lists exactly
            // the local ones.
            List<string> Names = new List<string>();
            foreach (DataColumn column in Result.Columns)
            {
                Names.Add(column.ColumnName);
            }
            // For local columns Id and Name this builds INSERT INTO `branch`(`Id`, `Name`) VALUES
            // (@Id, @Name);
            string Sql = $"INSERT INTO `{Table}`(`{string.Join("`, `", Names)}`) VALUES (@{string.Join(", @", Names)});";
            // An empty local table leaves the remote one empty and returns true; otherwise the
            // loop stops at the first failed insert.
            foreach (DataRow row in Result.Rows)
            {
                MySqlCommand command = new MySqlCommand(Sql);
                foreach (string Name in Names)
                {
                    // AddWithValue takes the type from the cell value itself, and a NULL cell
                    // arrives as DBNull.
                    command.Parameters.AddWithValue("@" + Name, row[Name]);
                }
                if (SQLHelper.ExecuteNonQuery(RemoteDBCon, command.CommandText, command.Parameters.ToArray()) <= 0)
                {
                    ErrMessage = "同步数据库错误!";
                    return false;
                }
            }
            return true;
        }

        public bool PersonsPointRecordSync(List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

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

        public bool CheckEMFactorValueRecordTablePartition(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool EmFactorRealTimeSync(List<EMFactorRealTimeValue> EMFactorRealTimeValue, out string ErrMessage)
        {
            // Each current factor value is stored under its DeviceName, with the whole object as
            // JSON.
            return ReplaceRemoteRows("emfactorrealtimevalue", "DeviceName", EMFactorRealTimeValue.Select(e => new KeyValuePair<object, object>(e.DeviceName, e)), out ErrMessage);
        }

        public bool OnlinePersonsSync(List<OnlinePeopleInfo> OnlinePeopleInfoList, out string ErrMessage)
        {
            return ReplaceRemoteRows("onlinepersons", "CardId", OnlinePeopleInfoList.Select(e => new KeyValuePair<object, object>(e.CardId, e)), out ErrMessage);
        }

        /// <summary>
        /// Replaces the rows of a remote table of key and JSON `Info` rows, as `onlinepersons` holds them.
        /// </summary>
        private bool ReplaceRemoteRows(string Table, string KeyColumn, IEnumerable<KeyValuePair<object, object>> Rows, out string ErrMessage)
        {
            ErrMessage = "";
            if (SQLHelper.ExecuteNonQuery(RemoteDBCon, $"DELETE FROM `{Table}`;") < 0)
            {
                ErrMessage = "同步数据库错误!";
                return false;
            }
            // Each entry's Key fills the key column and its Value is serialized with Json.NET into
            // Info; in OnlinePersonsSync a person with CardId 5 becomes a row with key 5 and that
            // person's full JSON.
            foreach (var Row in Rows)
            {
                if (SQLHelper.ExecuteNonQuery(RemoteDBCon, $"INSERT INTO `{Table}`(`{KeyColumn}`, `Info`) VALUES (@Key, @Info);",
                    new MySqlParameter("@Key", Row.Key), new MySqlParameter("@Info", JsonConvert.SerializeObject(Row.Value))) <= 0)
                {
                    ErrMessage = "同步数据库错误!";
                    return false;
                }
            }
            return true;
        }

        public bool GetOnlinePersons(out List<OnlinePeopleInfo> OnlinePeopleInfoList, out string ErrMessage)
        {
            // A new empty list; no remote table is read.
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
            return ReplaceRemoteRows("onlinecars", "PlateNumber", OnlineCarInfoList.Select(e => new KeyValuePair<object, object>(e.PlateNumber, e)), out ErrMessage);
        }

        public bool CarsAccessRecordSync(List<CarsRecordData> CarsRecordDataList, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool GetOnlineCars(out List<OnlineCarInfo> OnlineCarInfoList, out string ErrMessage)
        {
            OnlineCarInfoList = new List<OnlineCarInfo>();
            ErrMessage = "";
            return true;
        }

        public bool ClearHistoryData(out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The table name is not used; the call always returns true.
        /// </summary>
        public bool RepairTable(string tab_name)
        {
            return true;
        }
    }
}
