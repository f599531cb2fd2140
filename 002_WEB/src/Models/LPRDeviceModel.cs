using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Data-access operations for plate-recognition devices; every call returns true with an empty
    /// ErrMessage.
    /// </summary>
    public class LPRDeviceModel
    {
        public bool LPRDeviceAdd(LPRDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool LPRDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The out list is always new and empty, never null, so callers may iterate it directly.
        /// </summary>
        public bool LPRDeviceQuery(out List<LPRDeviceDataInfo> LPRDeviceDataInfo, out string ErrMessage)
        {
            LPRDeviceDataInfo = new List<LPRDeviceDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool LPRDeviceChange(LPRDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Accepts any Id and State and always returns true, with no error output.
        /// </summary>
        public bool LPRDeviceState(int Id, string State)
        {
            return true;
        }

    }
}
