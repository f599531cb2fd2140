using System.Data;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Device.FaceDevice
{
    /// <summary>
    /// Person pushed to a QuareLio face terminal.
    /// </summary>
    public class UpdateUserJson
    {
        public string id { get; set; }
        public string name { get; set; }
        public string birthday { get; set; }
        public string jobnum { get; set; }
        public string wnum { get; set; }
        public string infonum { get; set; }
        public string worktype { get; set; }
        public string gender { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        public string checkperiod { get; set; }
        public string checkresult { get; set; }
        public string entrytime { get; set; }
    }

    /// <summary>
    /// Removal of one person (type "1", numb = work number) or of all (type "0") on a QuareLio face
    /// terminal.
    /// </summary>
    public class DelUserJson
    {
        public string id { get; set; }
        public string type { get; set; }
        public string numb { get; set; }
        public string isstrict { get; set; }
    }
}

namespace 隧道施工人员安全管理系统_WEB_.MySqlManager
{
    /// <summary>
    /// Query helper the face-device code calls, pointed at the project's SQLHelper and database.
    /// </summary>
    public class MySqlManager
    {
        public DataTable Query(string sql)
        {
            return SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, sql, out DataTable dt) ? dt : null;
        }
    }

    public static class MySqlTableDefine
    {
        public const string FaceDevice = "facedevice";
    }
}

namespace 隧道施工人员安全管理系统_WEB_.FaceDevice
{
    /// <summary>
    /// Reply to a RuiYing face terminal.
    /// </summary>
    public class RequestInfo
    {
        [JsonProperty("requestID")]
        public int RequestId { get; set; }
        [JsonProperty("operator")]
        public string OperatorName { get; set; }
        [JsonProperty("success")]
        public bool Success { get; set; }
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public DataBody DataBody { get; set; }
    }

    public class DataBody
    {
        [JsonProperty("success")]
        public bool Success { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
