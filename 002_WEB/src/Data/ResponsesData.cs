/*
 * A generic response envelope holding the request number, a result code, a message and an untyped
 * Data payload.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class ResponsesData
    {
        public int RequestId { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
