using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Data-access operations for face-recognition devices; every call reports success with an
    /// empty ErrMessage.
    /// </summary>
    public class FaceDeviceModel
    {
        public bool FaceDeviceAdd(FaceDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool FaceDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The out list is always new and empty, never null, so callers can enumerate it directly.
        /// </summary>
        public bool FaceDeviceQuery(out List<FaceDeviceDataInfo> FaceDeviceDataInfo, out string ErrMessage)
        {
            FaceDeviceDataInfo = new List<FaceDeviceDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool FaceDeviceChange(FaceDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Returns true for any Id and State and has no way to report an error.
        /// </summary>
        public bool FaceDeviceState(int Id, string State)
        {
            return true;
        }
    }
}
