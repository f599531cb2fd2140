/*
 * Data shapes for an operation log reply: a request sequence number wrapping a single log entry
 * with API, display name, success flag, operation text and time.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class OperationLogData
    {
        public int RequestId { get; set; }

        public OperationLogDataInfo Data { get; set; }
    }

    public class OperationLogDataInfo
    {
        public int Id { get; set; }
        public string Api { get; set; }
        public string ApiName { get; set; }
        public bool Success { get; set; }
        public string Operation { get; set; }
        /// <summary>
        /// Kept as a string; nothing here parses it.
        /// </summary>
        public string Time { get; set; }
    }

}
