/*
 * Two message shapes that share Id, Cmd and ProjectCode: the request form adds a Request flag, and
 * the other adds a time string and a payload.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class PlatfromApiRequestInfo
    {
        public int Id { get; set; }
        public string Cmd { get; set; }

        public string ProjectCode { get; set; }

        /// <summary>
        /// Starts as true unless a caller sets it.
        /// </summary>
        public bool Request { get; set; } = true;

    }
    public class PlatfromApiInfo
    {
        public int Id { get; set; }
        public string Cmd { get; set; }

        public string ProjectCode { get; set; }

        public string Time { get; set; }

        /// <summary>
        /// Typed as object, so any payload fits.
        /// </summary>
        public object Data { get; set; }
    }
}
