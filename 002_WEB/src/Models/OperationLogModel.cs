using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Operation log storage; both calls report success with an empty ErrMessage.
    /// </summary>
    public class OperationLogModel
    {
        public bool OperationLogAdd(List<OperationLogDataInfo> RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
        /// <summary>
        /// The time bounds are not parsed, so malformed strings raise no error and an empty list
        /// comes back.
        /// </summary>
        public bool OperationLogQuery(out List<OperationLogDataInfo> OperationLogData, string start_time, string end_time, out string ErrMessage)
        {
            OperationLogData = new List<OperationLogDataInfo>();
            ErrMessage = "";
            return true;
        }
    }
}
