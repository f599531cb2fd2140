using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Data-access operations for environment monitoring devices; every call returns true with an
    /// empty ErrMessage.
    /// </summary>
    public class EMDeviceModel
    {
        public bool EMDeviceAdd(EMDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool EMDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The out list is always new and empty, never null, so callers may enumerate it directly.
        /// </summary>
        public bool EMDeviceQuery(out List<EMDeviceDataInfo> EMDeviceDataInfo, out string ErrMessage)
        {
            EMDeviceDataInfo = new List<EMDeviceDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool EMDeviceChange(EMDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Accepts any Id and State and returns true with no error channel.
        /// </summary>
        public bool EMDeviceState(int Id, string State)
        {
            return true;
        }
    }
}
