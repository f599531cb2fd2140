/*
 * Beacon anchor device operations that, as shown, read and write nothing: every method returns
 * true with an empty message, and the query yields a new empty list.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class BeaconAnchorDeviceModel
    {
        public bool BeaconAnchorDeviceAdd(BeaconAnchorDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool BeaconAnchorDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool BeaconAnchorDeviceQuery(out List<BeaconAnchorDeviceDataInfo> BeaconAnchorDeviceDataInfo, out string ErrMessage)
        {
            // Created before returning, so callers get an empty list rather than null.
            BeaconAnchorDeviceDataInfo = new List<BeaconAnchorDeviceDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool BeaconAnchorDeviceChange(PointingDeviceData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Neither argument is read; the call always reports true.
        /// </summary>
        public bool BeaconAnchorDeviceState(int Id,string State)
        {
            return true;
        }
    }
}
