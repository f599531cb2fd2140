using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Data-access operations for environment factors; all calls report success with an empty
    /// ErrMessage.
    /// </summary>
    public class EMFactorModel
    {
        public bool EMFactorAdd(EMFactorData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool EMFactorRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Ip is not read; the result is an empty list for every address, including null.
        /// </summary>
        public bool EMFactorQuery(string Ip, out List<EMFactorDataInfo> EMFactorDataInfo, out string ErrMessage)
        {
            EMFactorDataInfo = new List<EMFactorDataInfo>();
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Named EMDeviceChange but takes EMFactorData; callers must pass a factor record.
        /// </summary>
        public bool EMDeviceChange(EMFactorData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
    }
}
