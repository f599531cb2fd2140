using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Factor value record queries and removal; each call reports success with an empty ErrMessage.
    /// </summary>
    public class EMFactorValueRecordModel
    {
        /// <summary>
        /// Parameters are not read; the time range strings and count are never parsed, so bad
        /// formats raise no error.
        /// </summary>
        public bool EMFactorValueQuery(out List<EMFactorDataValueRecord> EMFactorDataValueRecord, out string ErrMessage, string DeviceName, string Factor, int count, string StartTime, string EndTime)
        {
            EMFactorDataValueRecord = new List<EMFactorDataValueRecord>();
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Overload keyed by numeric ids; it likewise returns an empty list for any input.
        /// </summary>
        public bool EMFactorValueQuery(out List<EMFactorDataValueRecord> EMFactorDataValueRecord, out string ErrMessage, int DevId, int FacId, string StartTime, string EndTime)
        {
            EMFactorDataValueRecord = new List<EMFactorDataValueRecord>();
            ErrMessage = "";
            return true;
        }
        public bool RemoveEMFactorValueRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
    }
}
