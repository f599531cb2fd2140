/*
 * Creates, deletes, lists, updates and sets the state of access device rows, and each method opens
 * its own SqlSugarClient from SugarDatabase.getInstance and disposes it at the end of a using
 * block. Add, remove and change then log a sync entry for the "AccessDeviceData" table through
 * DatabaseManager.AddDatabaseSyncOperation on that same client. Failures in those three return
 * false with the exception message in ErrMessage. The query and state methods have no catch, so
 * their errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Web;
using MySql.Data.MySqlClient;
using Dapper;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Kit;
using System.Linq;
using SqlSugar;
using 隧道施工人员安全管理系统_WEB_.DatabaseManager;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class AccessDeviceModel
    {
        public bool AccessDeviceAdd(AccessDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    // ExecuteReturnEntity hands back the inserted row, which is read through
                    // IDeviceJoinItem only to get the uuid for the sync entry below.
                    IDeviceJoinItem result = (IDeviceJoinItem)liteDb.Insertable<AccessDeviceDataInfo>(RequestObj.Form).ExecuteReturnEntity();


                    // This runs after the insert, so if the insert throws, no sync entry is
                    // written.
                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "AccessDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Add, result.uuid);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }
        public bool AccessDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {
                    // In deletes by the given primary key value, and the same uuid is then logged
                    // so that the removal can be synced.
                    liteDb.Deleteable<AccessDeviceDataInfo>().In(RequestObj.uuid).ExecuteCommand();


                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "AccessDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Remove, RequestObj.uuid);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }

        }

        public bool AccessDeviceQuery(out List<AccessDeviceDataInfo> AccessDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";


            using (SqlSugarClient liteDb = SugarDatabase.getInstance())
            {

                AccessDeviceDataInfo = liteDb.Queryable<AccessDeviceDataInfo>().OrderByDescending(m => m.uuid).ToList();
            }
            return true;
        }
        public bool AccessDeviceChange(AccessDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    liteDb.Updateable<AccessDeviceDataInfo>(RequestObj.Form).ExecuteCommand();


                    // Update entries carry the whole request object as well as the uuid, while add
                    // and remove pass only the key.
                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "AccessDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Update, RequestObj.Form.uuid, RequestObj);
 
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }



        }

        public bool AccessDeviceState(int Id, string State)
        {



            using (SqlSugarClient liteDb = SugarDatabase.getInstance())
            {

                // Only the state column is written, and the Where on uuid picks the row, so the
                // other fields of the new entity are ignored. The method returns true whether or
                // not any row matched.
                liteDb.Updateable<AccessDeviceDataInfo>(new AccessDeviceDataInfo() { state = State }).UpdateColumns(m => new { m.state }).Where(m => m.uuid == Id).ExecuteCommand();

            }
            return true;
        }
    }
}
