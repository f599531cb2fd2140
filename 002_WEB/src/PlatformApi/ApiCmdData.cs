/*
 * Turns a command name into data for the platform API: "GetOnlinePersons" gives the online-person
 * list, and the two aggregate commands wrap a list in an anonymous object. Both lists come from
 * MySqlCmdCollection. Any query exception is swallowed and becomes an empty list.
 */
using Dapper;
using log4net.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Services;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.Util;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public static class ApiCmdData
    {
        /// <summary>
        /// Case-sensitive match on cmd; any unknown name returns null, so callers must handle a
        /// null result before serializing it.
        /// </summary>
        public static object GetData(string cmd)
        {
            switch (cmd)
            {
                case "GetOnlinePersons":
                    return GetOnlinePersons();

                case "GetAllRealTimeData":
                    return new
                    {
                        OnlinePersons = GetOnlinePersons(),
                    };

                case "GetAllHistoricalData":
                    return new
                    {
                        PersonsRecord = GetPersonsRecord(),
                    };
                default:
                    return null;
            }
        }

        private static List<OnlinePeopleInfo> GetOnlinePersons()
        {
            try
            {
                return MySqlCmdCollection.Instance.GetOnlinePersons();
            }
            catch (Exception ex)
            {
                // A database failure looks the same as nobody online, because the exception is
                // dropped without logging.
                return new List<OnlinePeopleInfo>();
            }
        }

        private static List<PersonsRecordData> GetPersonsRecord()
        {
            try
            {
                // Take(20) keeps the first 20 records in whatever order GetPersonnelRecordList
                // returns them; if there are fewer, all are returned.
                return MySqlCmdCollection.Instance.GetPersonnelRecordList().Take(20).ToList();
            }
            catch (Exception ex)
            {
                return new List<PersonsRecordData>();
            }
        }
    }
}
