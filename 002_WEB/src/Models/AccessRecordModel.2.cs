/*
 * Queries and deletes vehicle and personnel pass records through SqlSugar, and each method opens
 * and disposes its own client. The query methods build one filter expression in which each
 * optional criterion becomes true when its argument is empty or zero. They then sort by uuid
 * descending and keep the first count rows. Exceptions are caught and turned into a false return,
 * with the message in ErrMessage and the out list set to null. These deletes log no sync
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Web;
using 隧道施工人员安全管理系统_WEB_.DatabaseManager;
using System.Data;
using 隧道施工人员安全管理系统_WEB_.Kit;
using SqlSugar;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class AccessRecordModel
    {




        public bool QueryCarsAccessRecord(out List<CarsRecordData> CarsRecordData, out string ErrMessage,int count,string PlateNumber,string StartTime,string EndTime)
        {

            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {
                    // Only rows with one of the two listed state values are returned. The time
                    // window applies only when both StartTime and EndTime are non-empty. For
                    // example, StartTime "" with an EndTime set gives no time filter at all. Both
                    // bounds are inclusive after conversion by Tools.StringToUnixTime. An empty
                    // PlateNumber skips the plate match.
                    CarsRecordData = liteDb.Queryable<CarsRecordData>().Where(m => (m.state == "进入" || m.state == "离开") & (EndTime != "" & StartTime != "" ? (m.time >= Tools.StringToUnixTime(StartTime) & m.time <= Tools.StringToUnixTime(EndTime)) : true) & (PlateNumber != "" ? m.license == PlateNumber : true)).OrderByDescending(m => m.uuid).Take(count).ToList();




                   

                };
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                CarsRecordData = null;
                return false;
            }




        }

        public bool QueryPersonsAccessRecord(out List<PersonsRecordData> PersonsRecordData, out string ErrMessage,int count,string Name,int CardId,string StartTime, string EndTime)


        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {
                    // This follows the vehicle query, with Name matched exactly when it is
                    // non-empty. CardId is compared to control_personnel_id unless it is 0, so
                    // passing 0 accepts any card.
                    PersonsRecordData = liteDb.Queryable<PersonsRecordData>().Where(m => (m.state == "进入" || m.state == "离开") & (EndTime != "" & StartTime != "" ? (m.time >= Tools.StringToUnixTime(StartTime) & m.time <= Tools.StringToUnixTime(EndTime)) : true) & (Name != "" ? m.name == Name : true) & (CardId != 0 ? m.control_personnel_id == CardId : true)).OrderByDescending(m => m.uuid).Take(count).ToList();


                };
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                PersonsRecordData = null;
                return false;
            }




        }
        public bool QueryAttendancePersonsAccessRecord(out List<PersonsRecordData> PersonsRecordData, out string ErrMessage, int count, string Branch,  string Position, string StartTime, string EndTime )


        {

            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {

                    // There are three cases. The listed position with an empty Branch filters by
                    // position only. The same position with a Branch filters by both. Any other
                    // Position value is ignored, and the rows are filtered by Branch alone.
                    if (Position == "班组长" & Branch == "")
                    {

                        PersonsRecordData = liteDb.Queryable<PersonsRecordData>().Where(m => (m.state == "进入" || m.state == "离开") & (EndTime != "" & StartTime != "" ? (m.time >= Tools.StringToUnixTime(StartTime) & m.time <= Tools.StringToUnixTime(EndTime)) : true) & m.position == Position).OrderByDescending(m => m.uuid).Take(count).ToList();


                    }
                    else  if (Position == "班组长" & Branch != "")
                    {
                        PersonsRecordData = liteDb.Queryable<PersonsRecordData>().Where(m => (m.state == "进入" || m.state == "离开") & (EndTime != "" & StartTime != "" ? (m.time >= Tools.StringToUnixTime(StartTime) & m.time <= Tools.StringToUnixTime(EndTime)) : true) & m.position == Position  &  m.branch == Branch).OrderByDescending(m => m.uuid).Take(count).ToList();


                    }
                    else
                    {

                        // Branch is compared here even when it is empty, so an empty Branch
                        // matches only rows whose branch equals the empty string.
                        PersonsRecordData = liteDb.Queryable<PersonsRecordData>().Where(m => (m.state == "进入" || m.state == "离开") & (EndTime != "" & StartTime != "" ? (m.time >= Tools.StringToUnixTime(StartTime) & m.time <= Tools.StringToUnixTime(EndTime)) : true) & m.branch == Branch).OrderByDescending(m => m.uuid).Take(count).ToList();

                    }

                };
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                PersonsRecordData = null;
                return false;
            }




        }

        public bool RemovePersonAccessRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {
                    // Deletes every row whose primary key equals RequestObj.uuid. On success
                    // ErrMessage stays empty.
                    liteDb.Deleteable<PersonsRecordData>().In(RequestObj.uuid).ExecuteCommand();


                };
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }

        }
        public bool RemoveCarAccessRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            try
            {
                using (SqlSugarClient liteDb = SugarDatabase.getInstance())
                {
                    // The same key-based delete, applied to vehicle records.
                    liteDb.Deleteable<CarsRecordData>().In(RequestObj.uuid).ExecuteCommand();


                };
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }




        }


    }
}
