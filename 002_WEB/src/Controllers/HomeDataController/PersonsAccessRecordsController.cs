/*
 * Serves personnel access records under apis/HomeData. It covers two cached recent-record lists,
 * attendance and record queries, deleting one record by Id, and exporting one record as a SQL dump
 * download. The cached lists and attendance come from the static Statistics.PersonsStatistics, and
 * queries go through AccessRecordModel and QueryReply. Deletion uses the Mysql wrapper directly
 * and writes an operation-log entry for success or failure. Export runs mysqldump into a temp
 * directory, reads the file into the response and then schedules the file's deletion.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using Logger = 隧道施工人员安全管理系统_WEB_.UserApplication.LogHelper;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class PersonsAccessRecordsController : ApiController
    {
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        [Route("QueryPersonsThe5Record")]
        public IHttpActionResult QueryPersonsThe5Record()
        {
            // The data comes from the in-memory PersonsRecordData5 collection, not from a database
            // query. ToArray takes a snapshot before serialization. The JSON text is put inside
            // Msg as a string, so the client has to parse it a second time.
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = Newtonsoft.Json.JsonConvert.SerializeObject(Statistics.PersonsStatistics.PersonsRecordData5.ToArray()) });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole" })]
        [HttpPost]
        [Route("QueryPersonsThe15Record")]
        public IHttpActionResult QueryPersonsThe15Record()
        {
            // Same as QueryPersonsThe5Record, but reads the PersonsRecordData15 collection.
            return Json(new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = Newtonsoft.Json.JsonConvert.SerializeObject(Statistics.PersonsStatistics.PersonsRecordData15.ToArray()) });
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "HistoryRole" })]
        [HttpPost]
        [Route("QueryPersonsAttendanceRecord")]
        public IHttpActionResult QueryPersonsAttendanceRecord()
        {
            // Branch, Position, StartTime and EndTime come from the query string. Access is
            // restricted to the admin and history roles.
            bool ok = Statistics.PersonsStatistics.GetPersonsAttendanceRecode(Request.QueryValue("Branch"), Request.QueryValue("Position"),
                Request.QueryValue("StartTime"), Request.QueryValue("EndTime"), out var ard, out string ErrMessage);
            return Json(HomeDataExtralClass.QueryReply(ok, ard, ErrMessage));
        }

        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole", "HistoryRole" })]
        [HttpPost]
        [Route("QueryPersonsAccessRecord")]
        public IHttpActionResult QueryPersonsAccessRecord()
        {
            // The out parameters come first, followed by count, Name, CardId and the time range,
            // all taken from the query string.
            bool ok = new AccessRecordModel().QueryPersonsAccessRecord(out var PersonsRecordData, out string ErrMessage, Request.QueryInt("count"),
                Request.QueryValue("Name"), Request.QueryInt("CardId"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            return Json(HomeDataExtralClass.QueryReply(ok, PersonsRecordData, ErrMessage));
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "HistoryRole" })]
        [HttpPost]
        [Route("RemovePersonsAccessRecord")]
        public IHttpActionResult RemovePersonsAccessRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // The Id is logged before any database work, so the attempt is recorded even if the
            // delete fails.
            Logger.Info($"RemovePersonsAccessRecord --> Id：{RequestObj.Id}");
            // The using block disposes the wrapper on both the success return and the catch
            // return.
            using (var mysql = new Mysql())
            {
                try
                {

                    // The Id is bound as a parameter rather than spliced into the SQL text.
                    mysql.CreateCommandWhitSqlstring("delete from personsaccessrecords where Id = @Id");
                    mysql.AddParameterWithValue("@Id", RequestObj.Id);
                    mysql.ExecuteNonQueryAsync();
                    // The success entry is written right after the delete call, before the
                    // follow-up select runs.
                    OperationLog.Add("删除人员出入记录", "apis/HomeData/RemovePersonsAccessRecord", "RemovePersonsAccessRecord", true);

                    // A second command on the same wrapper. Its result is read from mysql.Data and
                    // converted to a JSON string for Msg.
                    mysql.CreateCommandWhitSqlstring("select LAST_INSERT_ID() as Id");
                    mysql.ExecuteNonQueryAsync();

                    return Json(new ApiErrorClass
                    {
                        ErrCode = ParameterErrEnum.ERRNONE,
                        Msg = HomeDataExtralClass.SqldataToJsonString(mysql.Data)
                    });
                }
                catch (Exception ex)
                {
                    // Any exception is logged with its code, message and stack. A failed
                    // operation-log entry is written, and the reply carries CATCHEXEPT with the
                    // exception message.
                    Logger.Error($"code -> {ex.HResult}, msg -> {ex.Message + " | " + ex.StackTrace}");
                    OperationLog.Add("删除人员出入记录", "apis/HomeData/RemovePersonsAccessRecord", "RemovePersonsAccessRecord", false);
                    return Json(new ApiErrorClass
                    {
                        ErrCode = ParameterErrEnum.CATCHEXEPT,
                        Msg = ex.Message
                    });
                }
            }
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole", "HistoryRole" })]
        [HttpPost]
        [Route("ExportPersonsAccessRecord")]
        public HttpResponseMessage ExportPersonsAccessRecord()
        {
            // int.Parse runs before the try block. A missing Id (null Value) or a non-numeric Id
            // throws here and never reaches the JSON error reply below.
            var QueryId = int.Parse(Request.GetQueryNameValuePairs().FirstOrDefault(q => q.Key == "Id").Value);
            
            Logger.Info($"ExportPersonsAccessRecord -->");
            HttpResponseMessage result;
            // The temp directory comes from the ExportTempPath app setting and is created if
            // absent. It is later joined to the file name by plain concatenation, so the setting
            // needs to end with a separator.
            string path = ConfigurationManager.AppSettings.Get("ExportTempPath");
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.GetFullPath(path);

            try
            {

                string connectstr = HomeDataExtralClass.Mysqlconnectionstr;
                MySqlConnection msql;
                msql = new MySqlConnection(connectstr);
                msql.Open();

                var fname = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();

                // Runs mysqldump.exe from the MariaDBbin directory on the personsaccessrecords
                // table only. The -w option limits the dump to the one row. QueryId is an int, so
                // the condition holds only digits; for example, Id 42 gives -w "Id = 42".
                MySqlBackup mb = new MySqlBackup($@"{ConfigurationManager.AppSettings.Get("MariaDBbin")}\mysqldump.exe", connectstr)
                {
                    BasePath = path,
                    FileName = $"{fname}.sql",
                    Option = $"-w \"Id = {QueryId}\"",
                    Table = "personsaccessrecords"
                };
                mb.Backup();
                msql.Close();

                string tarfilename = "人员出入记录数据.sql";
                // UrlEncode turns spaces into '+'. Replacing '+' with %20 gives proper
                // percent-encoding for the header filename.
                tarfilename = WebUtility.UrlEncode(tarfilename).Replace("+", "%20");
                // The whole dump is read into memory. The stream is then disposed, so the file
                // handle is released before the deletion below.
                var stream = new FileStream(path + $"{fname}.sql", FileMode.Open);

                result = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(stream.ConvertToBytes())
                };
                stream.Dispose();
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = tarfilename
                };
                // FileNameStar carries the same encoded name, for clients that read the extended
                // filename parameter.
                result.Content.Headers.ContentDisposition.FileNameStar = tarfilename;
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // Deletion is fire-and-forget through the discard, so the response does not wait
                // for it.
                _ = HomeDataExtralClass.DeleteFileAsync(path + $"{fname}.sql");
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error($"code -> {ex.HResult}, msg -> {ex.Message + " | " + ex.StackTrace}");
                // A new HttpResponseMessage defaults to status 200. Errors therefore arrive as 200
                // with ApiErrorClass JSON sent as text/plain, and callers must inspect ErrCode.
                return new HttpResponseMessage
                {
                    Content = new StringContent(JObject.FromObject(new ApiErrorClass
                    {
                        ErrCode = ParameterErrEnum.ERROTHER,
                        Msg = ex.Message
                    }).ToString(), Encoding.UTF8, "text/plain")
                };

            }
        }
    }

}
