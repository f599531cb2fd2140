/*
 * Manages video device rows through SqlSugar, with each method on a fresh client. Insert, delete
 * and update each write first and then log a sync entry for the "GB28181VideoDeviceData" table
 * with DatabaseManager.AddDatabaseSyncOperation. Write failures come back as false with the
 * exception message in ErrMessage. The list and state methods have no catch, so their errors
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Web;
using 隧道施工人员安全管理系统_WEB_.DatabaseManager;
using SqlSugar;
using System.Data;
using Newtonsoft.Json;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class GB28181VideosModel
    {
        public bool VideoDeviceAdd(GB28181VideoDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    // The uuid of the inserted entity, read through IDeviceJoinItem, is the key
                    // recorded for the sync entry.
                    IDeviceJoinItem result = (IDeviceJoinItem)liteDb.Insertable<GB28181VideoDeviceDataInfo>(RequestObj.Form).ExecuteReturnEntity();


                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "GB28181VideoDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Add, result.uuid);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }



        }
        public bool VideoDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    // The uuid is passed straight to Deleteable as the key value, rather than
                    // through In as in the other remove methods.
                    liteDb.Deleteable<GB28181VideoDeviceDataInfo>(RequestObj.uuid).ExecuteCommand();


                    // The remove entry is logged with the request uuid, not with anything read
                    // back from the table.
                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "GB28181VideoDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Remove, RequestObj.uuid);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        public bool VideoDeviceQuery(out List<GB28181VideoDeviceDataInfo> GB28181VideoDeviceDataInfo, out string ErrMessage)
        {
            ErrMessage = "";


            using (SqlSugarClient liteDb = SugarDatabase.getInstance())
            {

                // Sorted by uuid descending, so the highest keys come first. ErrMessage is always
                // empty on return.
                GB28181VideoDeviceDataInfo = liteDb.Queryable<GB28181VideoDeviceDataInfo>().OrderByDescending(m => m.uuid).ToList();
            }
            return true;
        }
        public bool VideoDeviceChange(GB28181VideoDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    liteDb.Updateable<GB28181VideoDeviceDataInfo>(RequestObj.Form).ExecuteCommand();


                    // The whole request object goes along with the uuid, so the sync entry has the
                    // full form.
                    DatabaseManager.DatabaseManager.AddDatabaseSyncOperation(liteDb, "GB28181VideoDeviceData", DatabaseManager.DatabaseManager.SqlOperation.Update, RequestObj.Form.uuid, RequestObj);

                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }


        }

        public bool VideoDeviceState(string Id, string State)
        {



            using (SqlSugarClient liteDb = SugarDatabase.getInstance())
            {

                // This state setter matches on the string id column rather than uuid, and it
                // writes only state. It returns true even if no row has that id.
                liteDb.Updateable<GB28181VideoDeviceDataInfo>(new GB28181VideoDeviceDataInfo() { state=State }).UpdateColumns(m => new { m.state }).Where(m=>m.id==Id).ExecuteCommand();

            }
            return true;
        }

    }
}
