/*
 * Inserts, deletes, lists, updates and sets the state of key alarm device rows, with each call on
 * its own disposed SqlSugarClient. After each insert, delete or update, it logs a sync entry for
 * the "KeyAlarmDeviceData" table on the same client, so a failed write throws before anything is
 * logged. Those three methods return false and pass on the exception message. The query and state
 * methods return true and let exceptions propagate.
 */
using Dapper;
using MySql.Data.MySqlClient;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DatabaseManager;
using 隧道施工人员安全管理系统_WEB_.Kit;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class KeyAlarmDeviceModel
    {
        public bool KeyAlarmDeviceAdd(KeyAlarmDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    // ExecuteReturnEntity returns the stored row, so the uuid read from it for the
                    // sync entry is the one the database assigned.
                    IDeviceJoinItem result = (IDeviceJoinItem)liteDb.Insertable<KeyAlarmDeviceDataInfo>(RequestObj.Form).ExecuteReturnEntity();


                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "KeyAlarmDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Add, result.uuid);


                    
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }

        }
        public bool KeyAlarmDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {
                    // Deletes by primary key through In, then records that same uuid as removed.
                    liteDb.Deleteable<KeyAlarmDeviceDataInfo>().In(RequestObj.uuid).ExecuteCommand();


                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "KeyAlarmDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Remove, RequestObj.uuid);


                    
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }






        }
        public bool KeyAlarmDeviceQuery(out List<KeyAlarmDeviceDataInfo> KeyAlarmDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";


            using (SqlSugarClient liteDb = SugarDatabase.getInstance())
            {

                // The whole table is loaded, sorted by uuid descending, with no paging.
                KeyAlarmDeviceDataInfo = liteDb.Queryable<KeyAlarmDeviceDataInfo>().OrderByDescending(m => m.uuid).ToList();
            }
            return true;
        }

        public bool KeyAlarmDeviceChange(KeyAlarmDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    liteDb.Updateable<KeyAlarmDeviceDataInfo>(RequestObj.Form).ExecuteCommand();


                    // Sends both the key and the full request, so the sync entry describes the new
                    // values.
                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "KeyAlarmDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Update, RequestObj.Form.uuid, RequestObj);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }


        }

        public bool KeyAlarmDeviceState(int Id, string State)
        {



            using (SqlSugarClient liteDb = SugarDatabase.getInstance())
            {

                // Only the state column is set, on the row whose uuid equals Id. The result is
                // true even when nothing matched.
                liteDb.Updateable<KeyAlarmDeviceDataInfo>(new KeyAlarmDeviceDataInfo() { state = State }).UpdateColumns(m => new { m.state }).Where(m => m.uuid == Id).ExecuteCommand();

            }
            return true;
        }

    }
}
