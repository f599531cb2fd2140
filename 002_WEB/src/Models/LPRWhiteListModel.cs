using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;
using Newtonsoft.Json;
using TouchSocket.Core;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Vehicle whitelist operations; there is no change method, only add, remove and query.
    /// </summary>
    public class LPRWhiteListModel
    {
        public bool LPRWhiteListAdd(LPRWhiteListData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool LPRWhiteListRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
        /// <summary>
        /// Always yields a new empty list, so every plate is absent from the returned whitelist.
        /// </summary>
        public bool LPRWhiteListQuery(out List<LPRWhiteListDataInfo> LPRWhiteListDataInfo, out string ErrMessage)
        {
            LPRWhiteListDataInfo = new List<LPRWhiteListDataInfo>();
            ErrMessage = "";
            return true;
        }
    }
}
